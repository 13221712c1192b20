/*
 * A plain data class of auto-properties recording who sent a prescription and where: service site,
 * providers, pharmacies, clearinghouse, submitter, status and message and reference numbers.
 */
using System;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The electronic prescription data of a patient medication (RelPatientMedication.DataXML): who sent it where, and its transmission.</summary>
    public class RelPatientMedicationData : MessageDataXml
    {
        public Guid ServiceSiteUid { get; set; }
        public Guid ProviderUid { get; set; }
        public Guid SupervisingProviderUid { get; set; }
        public Guid PharmacyUid { get; set; }
        public Guid MasterPharmacyUid { get; set; }
        public Guid PharmacyClearinghouseUid { get; set; }
        public Guid SubmitByUid { get; set; }
        public Guid eRxStatusUid { get; set; }
        public string RelatesToMessageID { get; set; }
        public string PrescriberOrderNumber { get; set; }
        public string RxReferenceNumber { get; set; }
        /// <summary>
        /// Starts as a new RxTransmissionInfo, so on a fresh object it is not null unless a caller
        /// sets it to null.
        /// </summary>
        public RxTransmissionInfo TransmissionInfo { get; set; } = new RxTransmissionInfo();
    }
}
