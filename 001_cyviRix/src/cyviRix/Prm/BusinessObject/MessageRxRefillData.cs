using System.Collections.Generic;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The data of a refill request message (MessageDataXML of Message_Rx_Refill_Request).</summary>
    public class MessageRxRefillData : MessageDataXml
    {
        /// <summary>Where a refill request came from.</summary>
        public enum RequestSource
        {
            eRx,
            Electronic,
            ePrescribing,
            Pharmacy,
            PatientPortal,
            ManualContact,
            ManualFax,
            ManualDenyWithNew,
            ManualDenyRightWithNew,
            NonElectronic,
            NonElectronicWithoutSend
        }

        /// <summary>The answer to a refill request (RxRefillItem.AcceptRefillRequest).</summary>
        public enum AcceptRefillRequest
        {
            Deny = 0,
            Accept = 1,
            AcceptWithChanges = 2
        }

        public List<RxRefillItem> RxRefillItems { get; set; } = new List<RxRefillItem>();
        public bool? IsRequestOriginallyUnmatched { get; set; }
        public string PatientRxNotificationPhoneNumber { get; set; }
        public bool? PatientRxNotificationSMSChecked { get; set; }
        public string PhoneNumber { get; set; }
        public string PhoneType { get; set; }
        public System.Guid PhoneTypeUid { get; set; }

        /// <summary>One refill request of the message.</summary>
        public class RxRefillItem : MessageRxRequestItem
        {
            public RequestSource RefillRequestSource { get; set; }
            public int? AcceptRefillRequest { get; set; }
            public int? AcceptRefillRequestIndex { get; set; }
            public bool IsInitialized { get; set; }
            public bool IsNonElectronicAcceptResponse { get; set; }
            public bool IsDenyWithNewForIllegalEPCSReplace { get; set; }
            public bool FowardNoteApprovalToSupervisor { get; set; }
            /// <summary>The medication asked for, as written, when the request did not come electronically.</summary>
            public string ManualMedicationRequested { get; set; }
            public string ManualRequestComment { get; set; }
            public int? rmid { get; set; }
            public RxMessage<RxRenewalRequest> RxMessageFromRxRefillRequest { get; set; }

            /// <summary>
            /// The request to take the sig from: the pharmacy's message when there is one, otherwise a request built
            /// for the patient from the medication asked for.
            /// </summary>
            public RxMessage<RxRenewalRequest> RxMessageForSig(Patient patient)
            {
                if (RxMessageFromRxRefillRequest?.Body != null) return RxMessageFromRxRefillRequest;
                Person person = patient?.Person;
                return new RxMessage<RxRenewalRequest>
                {
                    Header = new RxHeader(),
                    Body = new RxRenewalRequest
                    {
                        Note = ManualRequestComment,
                        Patient = person == null ? null : new RxPatient
                        {
                            Person = new RxPerson { Name = new RxName { FirstName = person.FirstName, MiddleName = person.MiddleName, LastName = person.LastName } },
                            DateOfBirth = person.Birthdate
                        },
                        MedicationPrescribed = new RxMedication { DrugDescription = ManualMedicationRequested, Directions = ManualMedicationRequested }
                    }
                };
            }
        }
    }
}
