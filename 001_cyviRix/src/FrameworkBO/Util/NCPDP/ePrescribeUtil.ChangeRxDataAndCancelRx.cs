/*
 * Works out change-request and cancel-prescription data for electronic prescribing by following
 * stored links from one record to the next. A change item is found by parsing a TransmissionData
 * RequestId into a TransmissionOutbound uid. That outbound's ForeignObjectUid gives the Message,
 * and the message type picks the typed request whose MessageDataXML is read. The index into its
 * items comes from the outbound's TransmissionControlXML. Cancelling a prescription runs in
 * layers: structural checks, then required ids and pharmacy/provider validation, then SendCancelRx
 * stamps the medication's DataXML and creates a CANRX TransmissionOutbound that points back at the
 * medication.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;

using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;

namespace FrameworkBO.Util.NCPDP {
    public partial class ePrescribeUtil {
        /// <summary>
        /// Finds the patient's medication record that best matches an NDC string, or null when the
        /// string is null or empty or nothing matches; with limitToVisitItems set, only records
        /// linked to a visit medication are considered.
        /// </summary>
        private static RelPatientMedication findHistoryRx(ObjectContext objectContext, System.Guid patientUid, string ndcString, bool limitToVisitItems) {
            if (string.IsNullOrEmpty(ndcString)) {
                return null;
            }
            // The NDC lookup can return several drug rows, and a record matches when its FDB_MEDID
            // equals either the medid or the alt_medid of any row.
            var ndcs = GetViewFindNDC(objectContext, ndcString);
            var rpmfactory = new RelPatientMedicationFactory(objectContext);
            var qPatient = new DynamicQualifier();
            qPatient.AppendCondition("PatientUid", DynamicQualifier.ComparisonType.EqualTo, patientUid);
            var fetchSpec = new FetchSpecification(typeof(RelPatientMedication));
            fetchSpec.Qualifier = qPatient.Qualifer;
            // Spans load the SIG details, diagnoses, visit medication and history view together
            // with each record, so the loop below can read MedicationSIG and its children from the
            // fetched objects.
            fetchSpec.Spans = new string[] {"MedicationSIG", "MedicationSIG.SIGDetailMedicationSIG", "MedicationSIG.RelMedicationDiagnosisMedicationSIG", "MedicationSIG.RelMedicationDiagnosisMedicationSIG.ListDiagnosis", "RelVisitMedication", "RelVisitMedication.MedicationSIG", "RelVisitMedication.MedicationSIG.SIGDetailMedicationSIG", "RelVisitMedication.MedicationSIG.RelMedicationDiagnosisMedicationSIG", "RelVisitMedication.MedicationSIG.RelMedicationDiagnosisMedicationSIG.ListDiagnosis", "ViewPatientMedicationHistoryRelPatientMedication"};
            var rpms = rpmfactory.Find(fetchSpec);
            // Sorting newest first together with the strict ad < ActiveDate test means the first
            // qualifying record is kept; a later record in the loop with an equal ActiveDate
            // cannot replace it.
            rpms.Sort("ActiveDate", SortDirection.Descending);
            var ad = NeoDate.Null;
            RelPatientMedication lastrpm = null;
            foreach (var rpm in rpms) {
                // Skips records with no SIG details, administered medications, deleted rows and
                // SIGs with no positive FDB_MEDID.
                if ((rpm != null) && (rpm.MedicationSIG != null) && (rpm.MedicationSIG.SIGDetailMedicationSIG != null) && (rpm.MedicationSIG.SIGDetailMedicationSIG.Count > 0) && (!rpm.MedicationSIG.IsAdministered) && (!rpm.IsDeleted) && (rpm.MedicationSIG.FDB_MEDID > 0)) {
                    if ((rpm.RelVisitMedicationUid != System.Guid.Empty) || (!limitToVisitItems)) {
                        if (ad < rpm.ActiveDate) {
                            bool rpmDispenseAsWritten = rpm.MedicationSIG.DispenseAsWritten;
                            foreach (var ndc in ndcs) {
                                if ((ndc.medid == rpm.MedicationSIG.FDB_MEDID) || (ndc.alt_medid == rpm.MedicationSIG.FDB_MEDID)) {
                                    // Accepts the NDC row when it is dispense-as-written, or when
                                    // neither it nor the record is; e.g. ndc DAW=false with record
                                    // DAW=true is rejected, while ndc DAW=true with record
                                    // DAW=false is accepted.
                                    if ((ndc.DispenseAsWritten) || (!(ndc.DispenseAsWritten || rpmDispenseAsWritten))) {
                                        ad = rpm.ActiveDate;
                                        lastrpm = rpm;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return lastrpm;
        }
        /// <summary>
        /// Returns Guid.Empty for null or unparsable text, and callers treat Empty as not found.
        /// </summary>
        public static System.Guid StringToGuid(string requestId) {
            System.Guid obGuid;
            if (!System.Guid.TryParse(requestId, out obGuid)) {
                return System.Guid.Empty;
            }
            return obGuid;
        }
        /// <summary>
        /// Each step of the chain (RequestId, outbound, message) returns null as soon as a link
        /// cannot be resolved.
        /// </summary>
        public static MessageChangeRxData GetMessageChangeRxData(TransmissionData td) {
            if (td == null) {
                return null;
            }
            var guid = StringToGuid(td.RequestId);
            if (guid == System.Guid.Empty) {
                return null;
            }
            var ob = new TransmissionOutboundFactory(td.Context).FindObject(guid);
            if (ob == null) {
                return null;
            }
            return GetMessageChangeRxData(ob);
        }
        public static MessageChangeRxData GetMessageChangeRxData(TransmissionOutbound ob) {
            if (ob == null) {
                return null;
            }
            // For change transmissions ForeignObjectUid holds a Message uid.
            var msg = new MessageFactory(ob.Context).FindObject(ob.ForeignObjectUid);
            if (msg == null) {
                return null;
            }
            return GetMessageChangeRxData(msg);
        }
        public static MessageChangeRxData GetMessageChangeRxData(Message msg) {
            if (msg == null) {
                return null;
            }
            var dynQuery = new DynamicQualifier();
            dynQuery.AppendCondition("MessageUid", msg.MessageUid);
            // Only the change-request and prior-authorization-info message types carry change
            // data; any other message type yields null.
            if (msg.MessageTypeUid == cyviRix.Prm.BusinessObject.SystemGuid.ChangeRxMessageType) {
                var m = msg.Context.GetLocalObject<Message_Electronic_Rx_Change_Request>(msg.MessageUid);
                if (m == null) {
                    return null;
                }
                return m.MessageDataXML;
            } else if (msg.MessageTypeUid == cyviRix.Prm.BusinessObject.SystemGuid.ChangeRxPriorAuthorizationMessageType) {
                var m = msg.Context.GetLocalObject<Message_Electronic_Prior_Authorization_Info_Request>(msg.MessageUid);
                if (m == null) {
                    return null;
                }
                return m.MessageDataXML;
            }
            return null;
        }
        public static int? GetChangeRxItemIndex(TransmissionData td) {
            if (td == null) {
                return null;
            }
            var guid = StringToGuid(td.RequestId);
            if (guid == System.Guid.Empty) {
                return null;
            }
            var ob = new TransmissionOutboundFactory(td.Context).FindObject(guid);
            if (ob == null) {
                return null;
            }
            return GetChangeRxItemIndex(ob);
        }
        public static int? GetChangeRxItemIndex(TransmissionOutbound ob) {
            if (ob == null) {
                return null;
            }
            // The index is read from the ChangeRx/ChangeRxIndex element of the control XML, with 0
            // passed as the last argument for GetElementValue; XDocument.Parse throws when the
            // control XML is null or not well-formed.
            return XUtil.GetElementValue<int>(XDocument.Parse(ob.TransmissionControlXML), "//ChangeRx/ChangeRxIndex", 0);
        }
        public static MessageChangeRxData.ChangeRxItem GetChangeRxItem(TransmissionData td) {
            if (td == null) {
                return null;
            }
            var guid = StringToGuid(td.RequestId);
            if (guid == System.Guid.Empty) {
                return null;
            }
            var ob = new TransmissionOutboundFactory(td.Context).FindObject(guid);
            if (ob == null) {
                return null;
            }
            return GetChangeRxItem(ob);
        }
        public static MessageChangeRxData.ChangeRxItem GetChangeRxItem(TransmissionOutbound ob) {
            if (ob == null) {
                return null;
            }
            // Reads the index before looking up the message, so a malformed control XML throws
            // even when the message would not be found.
            var ChangeRxIndex = XUtil.GetElementValue<int>(XDocument.Parse(ob.TransmissionControlXML), "//ChangeRx/ChangeRxIndex", 0);
            var msg = new MessageFactory(ob.Context).FindObject(ob.ForeignObjectUid);
            if (msg == null) {
                return null;
            }
            return GetChangeRxItem(msg, ChangeRxIndex);
        }
        public static MessageChangeRxData.ChangeRxItem GetChangeRxItem(Message msg, int changeRxIndex) {
            var m = GetMessageChangeRxData(msg);
            if (m == null) {
                return null;
            }
            if (m.ChangeRxItems == null) {
                return null;
            }
            // Guards the upper bound only; e.g. with two items, index 2 returns null and index 1
            // returns the second item.
            if (m.ChangeRxItems.Count <= changeRxIndex) {
                return null;
            }
            return m.ChangeRxItems[changeRxIndex];
        }
        /// <summary>
        /// Returns false with a single reason at the first structural failure; only when all
        /// structural checks pass are the patient and drug validations run, and their messages are
        /// added together. errors is always non-null on return.
        /// </summary>
        public static bool CanCancelRxMedication(RelPatientMedication rpm, out List<string> errors) {
            errors = new List<string>();
            // A medication needs a linked, prescribed visit medication and a SIG; history-only
            // entries fail here before any SIG member is read.
            if ((rpm.RelVisitMedicationUid == System.Guid.Empty) || (!rpm.RelVisitMedication.Prescribed) || (rpm.MedicationSIGUid == System.Guid.Empty)) {
                errors.Add("CancelRx not available for hx only medications");
                return false;
            }
            if (rpm.MedicationSIG.IsSampleGiven) {
                errors.Add("CancelRx not available for sample given medications");
                return false;
            }
            // Exactly one SIG detail is required, so multi-step regimens and SIGs with no detail
            // rows are both refused, and index 0 below is safe.
            if (rpm.MedicationSIG.SIGDetailMedicationSIG.Count != 1) {
                errors.Add("CancelRx not available for step medications");
                return false;
            }
            if (rpm.MedicationSIG.SIGDetailMedicationSIG[0].IsUserDefinedDrug) {
                errors.Add("CancelRx not available for user defined medications");
                return false;
            }
            errors.AddRange(ePrescribeUtil.ValidatePTT(rpm.Patient));
            errors.AddRange(ePrescribeUtil.ValidateDRU(rpm.MedicationSIG));
            return errors.Count == 0;
        }
        /// <summary>
        /// Checks are layered, and each layer returns as soon as it has errors: medication
        /// eligibility, then the required ids one at a time, then pharmacy validation, then
        /// provider, current-user and supervisor validations, which are collected together.
        /// </summary>
        public static bool ValidateCancelRx(RelPatientMedication rpm, System.Guid pharmacyUid, System.Guid providerUid, System.Guid supervisingProviderUid, System.Guid currentUserGuid, System.Guid serviceSiteUid, out List<string> errors) {
            if (!CanCancelRxMedication(rpm, out errors)){
                return false;
            }
            if (pharmacyUid == System.Guid.Empty) {
                errors.Add("Pharmacy not set");
                return false;
            }
            if (providerUid == System.Guid.Empty) {
                errors.Add("Provider not set");
                return false;
            }
            if (currentUserGuid == System.Guid.Empty) {
                errors.Add("Current user not set");
                return false;
            }
            if (serviceSiteUid == System.Guid.Empty) {
                errors.Add("Service site not set");
                return false;
            }
            var targetPharm = new ListPharmacyFactory(rpm.Context).FindObject(pharmacyUid);
            // The pharmacy check depends on whether the SIG is a controlled drug.
            errors.AddRange(ePrescribeUtil.ValidatePVD_P2(ePrescribeType.CancelRx, targetPharm, rpm.MedicationSIG.IsControlledDrug));
            if (errors.Count > 0) {
                return false;
            }
            var prescribingProvider = new ProviderFactory(rpm.Context).FindObject(providerUid);
            // The directory entry is looked up with the service site stored on the medication's
            // DataXML, while serviceSite further down is loaded from the serviceSiteUid argument.
            var directoryEntry = ProviderDirectory.GetProviderDirectory(prescribingProvider, rpm.DataXML.ServiceSiteUid);
            // Supervising provider is optional; Guid.Empty leaves it null for the supervisor
            // validation.
            var supervisingProvider = supervisingProviderUid != System.Guid.Empty ? new ProviderFactory(rpm.Context).FindObject(supervisingProviderUid) : null;
            // The supervising directory entry comes from the SIG's stored
            // SupervisingProviderDirectoryUid, not from the supervisingProviderUid argument.
            var supervisingDirectoryEntry = new ProviderDirectoryFactory(rpm.Context).FindObject(rpm.MedicationSIG.SupervisingProviderDirectoryUid);
            var currentUser = new PersonFactory(rpm.Context).FindObject(currentUserGuid);
            var serviceSite = new ListServiceSiteFactory(rpm.Context).FindObject(serviceSiteUid);
            errors.AddRange(ePrescribeUtil.ValidatePVD_PC(ePrescribeType.CancelRx, directoryEntry, currentUser, rpm.MedicationSIG.IsControlledDrug));
            errors.AddRange(ePrescribeUtil.ValidatePVD_SU(supervisingDirectoryEntry, supervisingProvider, serviceSite, PracticeSettings.GetPracticeSettings(rpm.Context, true)));
            return errors.Count == 0;
        }
        /// <summary>
        /// Runs the full validation again and throws on failure, so callers cannot create a
        /// transmission for an invalid cancel.
        /// </summary>
        public static TransmissionOutbound SendCancelRx(RelPatientMedication rpm, System.Guid pharmacyUid, System.Guid providerUid, System.Guid supervisingProviderUid, System.Guid currentUserGuid, System.Guid serviceSiteUid) {
            List<string> errors;
            if (!ValidateCancelRx(rpm, pharmacyUid, providerUid, supervisingProviderUid, currentUserGuid, serviceSiteUid, out errors)) {
                // The message joins all errors with "; " and adds a trailing "; ", e.g. "Pharmacy
                // not set; ".
                throw new Exception("CancelRx does not validate:  " + string.Join("; ", errors) + "; ");
            }
            var pharmacy = new ListPharmacyFactory(rpm.Context).FindObject(pharmacyUid);
            // Records the chosen pharmacy, its master pharmacy and clearinghouse, the providers,
            // submitter and site on the medication, and queues it for transmission with a pending
            // status.
            rpm.DataXML.PharmacyUid = pharmacyUid;
            rpm.DataXML.MasterPharmacyUid = pharmacy.MasterPharmacyUid;
            rpm.DataXML.PharmacyClearinghouseUid = pharmacy.MasterPharmacy.PharmacyClearinghouseUid;
            rpm.DataXML.ProviderUid = providerUid;
            rpm.DataXML.SupervisingProviderUid = supervisingProviderUid;
            rpm.DataXML.SubmitByUid = currentUserGuid;
            rpm.DataXML.ServiceSiteUid = serviceSiteUid;
            rpm.DataXML.eRxStatusUid = cyviRix.Prm.BusinessObject.SystemGuid.eRxQueueForTransmissionStatusUid;
            rpm.Status = RelPatientMedication.Statuss.Pending;
            rpm.SetProperty("StatusMessage", null);
            rpm.DataXML.SetChanged();
            var ErxNewRx = new eRxOutboundFactory(rpm.Context).Find("eRxMessageTypeUid = {0} and RelVisitMedicationUid = {1}", cyviRix.Prm.BusinessObject.SystemGuid.eRxMessageType_new_rx, rpm.RelVisitMedicationUid);
            // Sorted oldest first, and each new-rx order number overwrites the last one, so the
            // latest non-empty order number ends up in RelatesToMessageID.
            ErxNewRx.Sort("OrderDateTimeNull", SortDirection.Ascending);
            foreach (var erx in ErxNewRx) {
                if (!string.IsNullOrEmpty(erx.OrderNumber)) {
                    rpm.DataXML.RelatesToMessageID = erx.OrderNumber;
                    rpm.DataXML.PrescriberOrderNumber = erx.OrderNumber;
                }
            }
            // Refill requests are read after new-rx messages, so their order numbers, when
            // present, replace the ones set above; RxReferenceNumber is set only from refill
            // requests and is left as it was when none has one.
            var ErxRefillRequest = new MessageERxRefillRequestFactory(rpm.Context).Find("RelVisitMedicationUid = {0} and Message.PersonUid = {1}", rpm.RelVisitMedicationUid, rpm.PatientUid);
            foreach (var erxrr in ErxRefillRequest) {
                if ((erxrr.eRxOutboundUid != System.Guid.Empty) && (!string.IsNullOrEmpty(erxrr.eRxOutbound.OrderNumber))) {
                    rpm.DataXML.RelatesToMessageID = erxrr.eRxOutbound.OrderNumber;
                    rpm.DataXML.PrescriberOrderNumber = erxrr.eRxOutbound.OrderNumber;
                }
                if (!string.IsNullOrEmpty(erxrr.RxReferenceNumber)) {
                    rpm.DataXML.RxReferenceNumber = erxrr.RxReferenceNumber;
                }
            }
            // ForeignObjectUid and the control XML both carry the medication uid, unlike change
            // transmissions, whose ForeignObjectUid is a Message uid.
            var tro = new TransmissionOutboundFactory(rpm.Context).CreateObject();
            tro.TransmissionType = "CANRX";
            tro.ForeignObjectUid = rpm.RelPatientMedicationUid;
            tro.TransmissionControlXML = string.Format(@"<CancelRx><RelPatientMedicationUid>{0}</RelPatientMedicationUid></CancelRx>", rpm.RelPatientMedicationUid.ToString());
            tro.LastModifiedDate = DateTime.Now;
            return tro;
        }
        /// <summary>
        /// Turns the warnings for a visit medication into one string: empty when there are none,
        /// otherwise joined with "; " and ending in "; ", e.g. two warnings A and B give "A; B; ".
        /// </summary>
        public static string ePrescribeValidate(RelVisitMedication rvm, bool isRefillAccept, System.Guid currentUserGuid, bool eRxLicensePractice, bool eRxLicenseProvider) {
            var errors = ePrescribeWarnings(rvm, isRefillAccept, currentUserGuid, eRxLicensePractice, eRxLicenseProvider);
            if (errors.Count == 0) {
                return string.Empty;
            }
            return string.Join("; ", errors) + "; ";
        }
    }
}
