using System;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The Rx workflow data of a visit medication (RelVisitMedication.RxWorkflowXML): the prescription as sent, its SIG text, and the medication an addendum changed it to.</summary>
    public class RelVisitMedicationWorkflowData : MessageDataXml
    {
        public string VisitPrescription { get; set; }
        public string SigText { get; set; }
        public Guid? ChangedToRelVisitMedicationUid { get; set; }
    }
}
