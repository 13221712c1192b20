/*
 * Phone number for outgoing medication-history data. Number is required and is checked by the
 * project's PhoneNumber attribute.
 */
using System.ComponentModel.DataAnnotations;
using Dralerex.Prescribe.Models.Attributes;

namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
    public class Phone
    {
        [Required]
        [PhoneNumber]
        public string Number { get; set; }

        public PhoneType Type { get; set; }
    }
}
