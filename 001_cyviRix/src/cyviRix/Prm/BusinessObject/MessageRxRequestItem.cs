using System;
using System.Collections.Generic;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// What a pharmacy request item (a refill or change request of a message) keeps beside the request itself:
    /// the chart records it was matched to, the answer being prepared and its transmission.
    /// </summary>
    public abstract class MessageRxRequestItem
    {
        public Guid ServiceSiteUid { get; set; }
        public Guid ProviderUid { get; set; }
        public Guid SupervisingProviderUid { get; set; }
        public Guid RequestProviderUid { get; set; }
        public Guid RequestSupervisingProviderUid { get; set; }
        public Guid PharmacyUid { get; set; }
        public Guid MasterPharmacyUid;
        public Guid PharmacyClearinghouseUid;
        public Guid RelPatientMedicationUid { get; set; }
        public Guid RelVisitMedicationUid { get; set; }
        public Guid MedicationSIGUid { get; set; }
        public Guid SubmitByUid { get; set; }
        /// <summary>The user told when the request has been answered (Guid.Empty: nobody).</summary>
        public Guid SendCompletionToUserGuid { get; set; }
        public Guid eRxMessageDenyReasonUid { get; set; }
        public int? medid { get; set; }
        public short? RefillQuantity { get; set; }
        public bool DAW { get; set; }
        public bool CanAccept { get; set; }
        public bool RxWorkflowProcessed { get; set; }
        public bool IsDenyWithNewProviderChange { get; set; }
        public string PharmacyRequestType { get; set; }
        public string PharmacyRequestNote { get; set; }
        public string ResponseComment { get; set; }
        public string PrescriberOrderNumber { get; set; }
        public string RelatesToMessageID { get; set; }
        public string VisitPrescription { get; set; }
        public string ConnectiveRxTransactionID { get; set; }
        public string RFSMessageID { get; set; }
        public string PMBCMessageID { get; set; }
        public DateTime? SpecialtySureScriptsDownloadDateTime { get; set; }
        public RxRequestInfo RequestInfo { get; set; } = new RxRequestInfo();
        public RxTransmissionInfo TransmissionInfo { get; set; } = new RxTransmissionInfo();
        public List<string> ValidationErrors { get; set; } = new List<string>();
        public List<string> Warnings { get; set; } = new List<string>();

        /// <summary>Writes the message's data, with this item's transmission, back to the message row.</summary>
        public void SetTransmissionInfoChanged(EntityObject message)
        {
            MessageDataXml.Find(message)?.SetChanged();
        }
    }

    /// <summary>The identifiers of the pharmacy's request an answer refers to.</summary>
    public class RxRequestInfo
    {
        public string MessageID { get; set; }
        public string RelatesToMessageID { get; set; }
        public string PrescriberOrderNumber { get; set; }
        public string RxReferenceNumber { get; set; }
        public string ProviderID { get; set; }
        public string PharmacyID { get; set; }
    }

    /// <summary>The order the answer to a pharmacy request was sent as.</summary>
    public class RxTransmissionInfo
    {
        public string OrderID { get; set; }
        public Guid OrderUid { get; set; }
        public DateTime? OrderDateTime { get; set; }
        public bool? Successful { get; set; }
    }
}
