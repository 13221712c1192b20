using System;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The patient medication a visit medication replaced, as it was (RelVisitMedication.PreviousData).</summary>
    public class RelVisitMedicationPreviousData : MessageDataXml
    {
        public Guid RelPatientMedicationUid { get; set; }
        public Guid DiscontinueReasonUid { get; set; }
        public DateTime StopDate { get; set; }
        public string Name { get; set; }
        public int? RMID { get; set; }
    }
}
