using System;
using System.Xml.Serialization;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The Rx workflow data of a visit medication (RelVisitMedication.RxWorkflowXML): the prescription as sent, its SIG text, and the medication an addendum changed it to.</summary>
    public class RelVisitMedicationWorkflowData : MessageDataXml
    {
        public string VisitPrescription { get; set; }
        public string SigText { get; set; }
        public Guid? ChangedToRelVisitMedicationUid { get; set; }
        /// <summary>Where a refill answered through the workflow stands.</summary>
        public string RefillStatus { get; set; }
    }

    /// <summary>The workflow data as the sig writer creates it for a visit medication that has none yet; stored as the same XML.</summary>
    [XmlRoot(nameof(RelVisitMedicationWorkflowData))]
    public class RxWorkflowXmlProperty : RelVisitMedicationWorkflowData
    {
    }
}
