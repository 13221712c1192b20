/*
 * One email address with its display name, as listed on a person.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Connect.Models
{
    public class EmailForConnect
    {
        public string Name { get; set; }

        public string Address { get; set; }
    }
}
