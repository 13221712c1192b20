/*
 * Describes a patient with nullable birth and death dates, string ids, gender flags, one phone and
 * its type, and photo and provider ids as strings.
 */
using System;

namespace AppService.Core.Models.FacilityPortal
{
    public class PatientDto
    {
        public DateTime? BirthDate { get; set; }
        public object Condition { get; set; }
        public DateTime? DeathDate { get; set; }
        public string ExternalId { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// IsFemale and IsMale are independent bools, so both may be false or both true.
        /// </summary>
        public bool IsFemale { get; set; }
        public bool IsMale { get; set; }
        public string Phone1Number { get; set; }
        public string Phone1Type { get; set; }
        public string PhotoId { get; set; }
        public string ProviderId { get; set; }
        public string SSN { get; set; }
    }
}
