/*
 * MessageChangeRxData is the data of a change-request message, a MessageDataXml subclass with one
 * ChangeRxItem per pharmacy change request plus the patient notification choices. Each
 * ChangeRxItem carries the prescriber's answer and the parsed change request. Its
 * SelectedMedicationRequested_ methods each read one field from that request. All of them go
 * through the private Request and Selected properties, which use null propagation, so a missing
 * request, body, prescriber, patient or medication list yields null instead of an exception.
 */
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>The data of a change request message (MessageDataXML of Message_Electronic_Rx_Change_Request).</summary>
    public class MessageChangeRxData : MessageDataXml
    {
        /// <summary>The answer to a change request (ChangeRxItem.AcceptChangeRequest).</summary>
        public enum AcceptChangeRequest
        {
            /// <summary>
            /// ChangeRxItem.AcceptChangeRequest keeps these values as a nullable int, so it can
            /// also hold null.
            /// </summary>
            Deny = 0,
            Accept = 1,
            AcceptWithChanges = 2
        }

        /// <summary>
        /// Starts as an empty list, so items can be added without a null check.
        /// </summary>
        public List<ChangeRxItem> ChangeRxItems { get; set; } = new List<ChangeRxItem>();
        /// <summary>
        /// Nullable, so "not set" stays distinct from false.
        /// </summary>
        public bool? IsRequestOriginallyUnmatched { get; set; }
        public string PatientRxNotificationPhoneNumber { get; set; }
        public bool? PatientRxNotificationSMSChecked { get; set; }

        /// <summary>One pharmacy change request of the message.</summary>
        public class ChangeRxItem : MessageRxRequestItem
        {
            /// <summary>1 = generic accept with changes, 2 = accept with changes, 0 = deny.</summary>
            public enum DenyCode
            {
                Deny = 0,
                GenericAcceptWithChanges = 1,
                AcceptWithChanges = 2
            }

            /// <summary>
            /// A plain int, or null; nothing here checks that it is a defined AcceptChangeRequest
            /// value.
            /// </summary>
            public int? AcceptChangeRequest { get; set; }
            /// <summary>The index of the requested medication the prescriber chose.</summary>
            public int? AcceptChangeRequestIndex { get; set; }
            public System.Guid VisitUid { get; set; }
            public bool IsDenyGenericAcceptWithChanges { get; set; }
            public RxMessage<RxChangeRequest> RxMessageFromChangeRxRequest { get; set; }
            /// <summary>
            /// Starts empty, and nothing in this class fills it.
            /// </summary>
            public List<RxAuthorization> RxAuthorizations { get; set; } = new List<RxAuthorization>();

            /// <summary>
            /// Every reader below depends on this, so a null RxMessageFromChangeRxRequest or Body
            /// makes them all return null.
            /// </summary>
            private RxChangeRequest Request { get { return RxMessageFromChangeRxRequest?.Body; } }

            /// <summary>The requested medication the prescriber chose (AcceptChangeRequestIndex), or the first one.</summary>
            private RxMedication Selected
            {
                get
                {
                    RxMedication[] requested = Request?.MedicationRequested;
                    // A missing or empty medication list means there is no selection.
                    if (requested == null || requested.Length == 0) return null;
                    int index = AcceptChangeRequestIndex ?? 0;
                    // An index out of range falls back to the first medication instead of
                    // throwing. For example, with three medications, index 1 gives the second,
                    // while 5, -1 or null give the first.
                    return index >= 0 && index < requested.Length ? requested[index] : requested[0];
                }
            }

            public string SelectedMedicationRequested_DrugDescription() { return Selected?.DrugDescription; }
            public string SelectedMedicationRequested_Strength() { return Selected?.Strength; }
            public string SelectedMedicationRequested_Quantity() { return Selected?.Quantity; }
            public string SelectedMedicationRequested_UOM() { return Selected?.QuantityUnitOfMeasure; }
            public string SelectedMedicationRequested_Directions() { return Selected?.Directions; }
            public string SelectedMedicationRequested_DaysSupply() { return Selected?.DaysSupply; }
            /// <summary>
            /// The prescriber and patient readers ignore the selection and read the request itself.
            /// </summary>
            public string SelectedMedicationRequested_PrescriberFirstName() { return Request?.Prescriber?.Person?.Name?.FirstName; }
            public string SelectedMedicationRequested_PrescriberMiddleName() { return Request?.Prescriber?.Person?.Name?.MiddleName; }
            public string SelectedMedicationRequested_PrescriberLastName() { return Request?.Prescriber?.Person?.Name?.LastName; }
            /// <summary>
            /// Picks the DEA number out of the prescriber's identifications by type.
            /// </summary>
            public string SelectedMedicationRequested_PrescriberDEANumber() { return Request?.Prescriber?.GetIdentification(RxIdentification.RxIdentificationType.DEANumber); }
            public string SelectedMedicationRequested_PrescriberSocialSecurityNumber() { return Request?.Prescriber?.GetIdentification(RxIdentification.RxIdentificationType.SocialSecurityNumber); }
            public string SelectedMedicationRequested_PatientFirstName() { return Request?.Patient?.Person?.Name?.FirstName; }
            public string SelectedMedicationRequested_PatientLastName() { return Request?.Patient?.Person?.Name?.LastName; }
            public string SelectedMedicationRequested_PatientAddressLine1() { return Request?.Patient?.Person?.Address?.AddressLine1; }
            public string SelectedMedicationRequested_PatientAddressLine2() { return Request?.Patient?.Person?.Address?.AddressLine2; }
            public string SelectedMedicationRequested_PatientCity() { return Request?.Patient?.Person?.Address?.City; }
            public string SelectedMedicationRequested_PatientStateProvince() { return Request?.Patient?.Person?.Address?.StateProvince; }
            public string SelectedMedicationRequested_PatientPostalCode() { return Request?.Patient?.Person?.Address?.PostalCode; }
            public string SelectedMedicationRequested_PatientGenderCode() { return Request?.Patient?.GenderCode; }
            /// <summary>
            /// Formats the birth date as a four-digit year, two-digit month and two-digit day
            /// separated by hyphens. A missing date gives null.
            /// </summary>
            public string SelectedMedicationRequested_PatientBirthdate() { return Request?.Patient?.DateOfBirth?.ToString("yyyy-MM-dd"); }
        }
    }
}
