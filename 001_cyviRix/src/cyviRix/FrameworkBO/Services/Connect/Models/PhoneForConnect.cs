/*
 * One phone number of a person, with its name and type as strings.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Connect.Models
{
    public class PhoneForConnect
    {
        public string Name { get; set; }

        public string Number { get; set; }

        public string Type { get; set; }
    }
}
