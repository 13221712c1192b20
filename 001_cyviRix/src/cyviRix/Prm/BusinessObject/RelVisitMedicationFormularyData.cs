/*
 * A typed view of a visit medication's formulary XML column. Its properties are plain
 * auto-properties with no checks: strings are null when unset, IsSpecialtySureScripts defaults to
 * false, and the specialty download time stays null until it is set.
 */
using System;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The formulary and benefit data of a visit medication (RelVisitMedication.FormularyXML).</summary>
    public class RelVisitMedicationFormularyData : MessageDataXml
    {
        public string PMBCMessageID { get; set; }
        public string RFSMessageID { get; set; }
        public string ConnectiveRxTransactionID { get; set; }
        public bool IsSpecialtySureScripts { get; set; }
        public DateTime? SpecialtySureScriptsDownloadDateTime { get; set; }
        public string ORxBin { get; set; }
        public string ORxGroup { get; set; }
        public string ORxPCN { get; set; }
        public string DeliveryMethod { get; set; }
    }
}
