/*
 * Holds an appointment type's id, name and inactive flag for the Connect partner.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Connect.Models
{
    public class AppointmentTypeForConnect
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool Inactive { get; set; }
    }
}
