/*
 * Carries a searched medication name, the name it matched, related ids and a stop date.
 */
using System;

namespace cyviRix.FrameworkBO.SmartChart.Dtos
{
    public class AIRefillMedInfo
    {
        public string OriginalSearchName { get; set; }
        public string MatchedName { get; set; }
        public string MedId { get; set; }
        public Guid? MedicationSIGUid { get; set; }
        public Guid? RelPatientMedicationUid { get; set; }
        /// <summary>
        /// This is not nullable, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime StopDate { get; set; }
    }
}
