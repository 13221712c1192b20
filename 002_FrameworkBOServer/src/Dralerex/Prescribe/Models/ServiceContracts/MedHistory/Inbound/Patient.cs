/*
 * Patient as received in medication-history data. Birth date may be null, phone numbers are held
 * as a list, and gender is non-nullable.
 */
using System;
using System.Collections.Generic;

namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory.Inbound
{
    public class Patient
    {
        public DateTime? DateOfBirth { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MiddleName { get; set; }

        public List<Phone> PhoneNumbers { get; set; }

        public Address Address { get; set; }

        public Gender Gender { get; set; }
    }
}
