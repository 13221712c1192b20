/*
 * A typed view of a visit medication's eRx request column. It holds the sender and message-type
 * keys, message references and medication data, along with the patient notification choices.
 */
using System;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The electronic request of a visit medication (RelVisitMedication.eRxRequest): its transmission and the patient notification.</summary>
    public class RelVisitMedicationRequestData : MessageDataXml
    {
        public Guid SubmitByUid { get; set; }
        public Guid eRxMessageTypeUid { get; set; }
        public string RelatesToMessageID { get; set; }
        public string PAReferenceID { get; set; }
        public string MedicationDataValue { get; set; }
        public bool RxDispostionSend { get; set; }
        /// <summary>
        /// The two notification flags are nullable, so each has three states: not chosen, true, or
        /// false.
        /// </summary>
        public bool? SendPatientRxNotification { get; set; }
        public bool? PatientRxNotificationSMSChecked { get; set; }
        public string PatientRxNotificationPhoneNumber { get; set; }
        public Guid PatientRxNotificationGroupingUid { get; set; }
        public string PatientRxNotificationPrescriptionKind { get; set; }
        /// <summary>
        /// It starts as a fresh RxTransmissionInfo, so a new request never has a null
        /// TransmissionInfo unless a caller sets one.
        /// </summary>
        public RxTransmissionInfo TransmissionInfo { get; set; } = new RxTransmissionInfo();
    }
}
