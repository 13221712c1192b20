/*
 * Prepares incoming prescription change requests and prior authorization info requests for
 * prescriber review by filling in each ChangeRxItem. The public InitializeChangeRx overloads skip
 * messages that have a completion date and items whose RxWorkflowProcessed flag is set. For the
 * remaining items they call the private context-based InitializeChangeRx and then
 * SetChangeRxWarnings with the message's creation time. The private worker matches the request to
 * the patient's original medication and resolves medication id, service site, pharmacy,
 * supervising provider, refills, substitution and authorization data. When no patient is known it
 * only resets the item and resolves pharmacy and service site. CreateSendCompletionMessage builds
 * a response message under a prior authorization request.
 */
using cyviRix.Prm.BusinessObject;
using static cyviRix.Prm.BusinessObject.MessageChangeRxData;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using System;
using System.Collections.Generic;

using LabRequestMsg = cyviRix.Prm.BusinessObject.MessageRequestLab;
using RefRequestMsg = cyviRix.Prm.BusinessObject.MessageRequestReferral;
using ImagingRequestMsg = cyviRix.Prm.BusinessObject.MessageRequestImaging;
using System.Net;
using Newtonsoft.Json;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public partial class PrescribeClientService : IPrescribeClientService
    {
        /// <summary>
        /// Builds a child response message in the same object context as msg, linked through
        /// ParentMessageUid and copying its person and urgency. The header reports whether any item
        /// was accepted, and the message is assigned to the first item's SendCompletionToUserGuid,
        /// so ChangeRxItems needs at least one entry or the [0] index throws.
        /// </summary>
        private void CreateSendCompletionMessage(Message_Electronic_Prior_Authorization_Info_Request msg, Guid currentUserGuid)
        {
            var sendCompletionMessage = msg.Context.CreateObject<Message_Electronic_Prior_Authorization_Info_Request>();

            sendCompletionMessage.CreatedByUid = currentUserGuid;
            sendCompletionMessage.PersonUid = msg.PersonUid;
            sendCompletionMessage.MessageSubTypeUid = SystemGuid.ElectronicPriorAuthorizationInfoResponseMessageSubType;
            sendCompletionMessage.ParentMessageUid = msg.MessageUid;
            sendCompletionMessage.MessageUrgencyUid = msg.MessageUrgencyUid;
            // One accepted item is enough. For example, items marked Accept and Deny give
            // "processed", while all Deny, or an empty list, gives "denied".
            bool isAccepted = false;
            foreach (var changeItem in msg.MessageDataXML.ChangeRxItems)
            {
                if (changeItem.AcceptChangeRequest == (int)MessageChangeRxData.AcceptChangeRequest.Accept)
                {
                    isAccepted = true;
                    break;
                }

            }

            sendCompletionMessage.Header = isAccepted ? "Prior Authorization Request processed!" : "Prior Authorization Request denied!";
            sendCompletionMessage.AddAssignedToUserOrGroup(msg.MessageDataXML.ChangeRxItems[0].SendCompletionToUserGuid, true);
        }

        /// <summary>
        /// Entry point for a whole change request. Each item is handled by the per-item overload,
        /// which checks the completion date again and also skips processed items.
        /// </summary>
        public void InitializeChangeRx(Message_Electronic_Rx_Change_Request msg, Guid patientUid)
        {
            // A null DateCompletedNull means the message is still open. Completed messages are
            // left untouched so their stored item data is not recomputed.
            if (!msg.DateCompletedNull.HasValue)
            {
                foreach (var changeRxItem in msg.MessageDataXML.ChangeRxItems)
                {
                    InitializeChangeRx(msg, changeRxItem, patientUid);
                }
            }
        }

        /// <summary>
        /// Per-item entry point. The item is filled in first and warnings are set afterwards, with
        /// the request's CreatedDateTime passed along.
        /// </summary>
        public void InitializeChangeRx(Message_Electronic_Rx_Change_Request msg, ChangeRxItem changeRxItem, Guid patientUid)
        {
            if (msg.DateCompletedNull.HasValue || changeRxItem.RxWorkflowProcessed)
            {
                return;
            }

            InitializeChangeRx(msg.Context, changeRxItem, patientUid);
            SetChangeRxWarnings(msg.Context, changeRxItem, patientUid, msg.CreatedDateTime);
        }

        /// <summary>
        /// Same flow as the change request overloads, for prior authorization info requests, which
        /// carry the same ChangeRxItems list.
        /// </summary>
        public void InitializeChangeRx(Message_Electronic_Prior_Authorization_Info_Request msg, Guid patientUid)
        {
            if (!msg.DateCompletedNull.HasValue)
            {
                foreach (var changeRxItem in msg.MessageDataXML.ChangeRxItems)
                {
                    InitializeChangeRx(msg, changeRxItem, patientUid);
                }
            }
        }

        public void InitializeChangeRx(Message_Electronic_Prior_Authorization_Info_Request msg, ChangeRxItem changeRxItem, Guid patientUid)
        {
            if (msg.DateCompletedNull.HasValue || changeRxItem.RxWorkflowProcessed)
            {
                return;
            }

            InitializeChangeRx(msg.Context, changeRxItem, patientUid);
            SetChangeRxWarnings(msg.Context, changeRxItem, patientUid, msg.CreatedDateTime);
        }

        /// <summary>
        /// Public variant of ResetChangeRx. It clears the same fields and also drops
        /// VisitPrescription.
        /// </summary>
        public void ResetUnmatched(ChangeRxItem changeRxItem)
        {
            changeRxItem.medid = null;
            changeRxItem.RelPatientMedicationUid = Guid.Empty;
            changeRxItem.MedicationSIGUid = Guid.Empty;
            changeRxItem.RefillQuantity = null;
            changeRxItem.DAW = false;
            changeRxItem.CanAccept = false;
            changeRxItem.Warnings = new List<string>();
            changeRxItem.RelVisitMedicationUid = Guid.Empty;
            changeRxItem.IsDenyGenericAcceptWithChanges = false;
            changeRxItem.IsDenyWithNewProviderChange = false;
            changeRxItem.RxAuthorizations = new List<RxAuthorization>();
            changeRxItem.VisitPrescription = null;
        }

        /// <summary>
        /// Clears everything derived by matching, but keeps PharmacyUid, ServiceSiteUid,
        /// ProviderUid and the request data, which later steps overwrite or use as fallbacks.
        /// </summary>
        private void ResetChangeRx(ChangeRxItem changeRxItem)
        {
            changeRxItem.medid = null;
            changeRxItem.RelPatientMedicationUid = Guid.Empty;
            changeRxItem.MedicationSIGUid = Guid.Empty;
            changeRxItem.RefillQuantity = null;
            changeRxItem.DAW = false;
            changeRxItem.CanAccept = false;
            changeRxItem.Warnings = new List<string>();
            changeRxItem.RelVisitMedicationUid = Guid.Empty;
            changeRxItem.IsDenyGenericAcceptWithChanges = false;
            changeRxItem.IsDenyWithNewProviderChange = false;
            changeRxItem.RxAuthorizations = new List<RxAuthorization>();
        }

        /// <summary>
        /// Fills one item from the request and the patient's records. An empty patientUid means the
        /// sender's patient was not matched, so only pharmacy and service site are resolved.
        /// </summary>
        private void InitializeChangeRx(ObjectContext objectContext, ChangeRxItem changeRxItem, Guid patientUid)
        {
            if (patientUid == Guid.Empty)
            {
                this.ResetChangeRx(changeRxItem);
                changeRxItem.PharmacyUid = this.GetPharmacyFromMasterPharmacy(objectContext, changeRxItem.MasterPharmacyUid);

                // Service site fallback without a patient: keep an existing value, else look it up
                // by the request's provider SPI, else use the provider's default site.
                if (changeRxItem.ServiceSiteUid == Guid.Empty)
                {
                    changeRxItem.ServiceSiteUid = _prescribeService.GetServiceSiteUidFromSPI(objectContext, changeRxItem.RequestInfo.ProviderID);
                }

                if (changeRxItem.ServiceSiteUid == Guid.Empty && changeRxItem.ProviderUid != Guid.Empty)
                {
                    var prvdr = new ProviderFactory(objectContext).FindObject(changeRxItem.ProviderUid);
                    if (prvdr != null && prvdr.DefaultServiceSiteUid != Guid.Empty)
                    {
                        changeRxItem.ServiceSiteUid = prvdr.DefaultServiceSiteUid;
                    }
                }
                return;
            }

            // A previous match is kept only if it does not belong to another patient. If the
            // RelPatientMedication record no longer exists, the uid is kept as it is.
            if (changeRxItem.RelPatientMedicationUid != Guid.Empty)
            {
                var existingRelPatientMedication = new RelPatientMedicationFactory(objectContext).FindObject(changeRxItem.RelPatientMedicationUid);
                if (existingRelPatientMedication != null && existingRelPatientMedication.PatientUid != patientUid)
                {
                    changeRxItem.RelPatientMedicationUid = Guid.Empty;
                    changeRxItem.MedicationSIGUid = Guid.Empty;
                }
            }

            // A still-valid match means the item was already initialized for this patient, so all
            // other fields are left as they are.
            if (changeRxItem.RelPatientMedicationUid != Guid.Empty)
            {
                return;
            }

            // Reset before matching so values from an earlier, now invalid match cannot survive.
            this.ResetChangeRx(changeRxItem);

            var rxMessage = changeRxItem.RxMessageFromChangeRxRequest;
            // Dispensed medication takes priority over prescribed for NDC, RxNorm and medId. The
            // prescribed one is used only when the dispensed value is null.
            string NDC = rxMessage?.Body?.MedicationDispensed?.GetNDC() ?? rxMessage?.Body?.MedicationPrescribed?.GetNDC();
            string rxNorm = rxMessage?.Body?.MedicationDispensed?.GetRxNorm() ?? rxMessage?.Body?.MedicationPrescribed?.GetRxNorm();
            int? medId = rxMessage?.Body?.MedicationDispensed?.GetMedId(objectContext) ?? rxMessage?.Body?.MedicationPrescribed?.GetMedId(objectContext);

            if (medId.HasValue)
            {
                changeRxItem.medid = medId;
            }

            // Looks up the original prescription through the request's RelatesToMessageID together
            // with NDC and RxNorm. A null result leaves the medication uids empty from the reset.
            var relPatientMedication = _prescribeService.MatchOriginalRx(objectContext, patientUid, changeRxItem.RequestInfo.RelatesToMessageID, NDC, rxNorm);

            if (changeRxItem.ServiceSiteUid == Guid.Empty)
            {
                changeRxItem.ServiceSiteUid = _prescribeService.GetServiceSiteUidFromSPI(objectContext, changeRxItem.RequestInfo.ProviderID);
            }

            if (relPatientMedication != null)
            {
                // The medication id from the message wins. The matched SIG's FDB_MEDID fills it
                // only when the message gave none and the id is positive.
                if (!changeRxItem.medid.HasValue && relPatientMedication.MedicationSIG.FDB_MEDID > 0)
                {
                    changeRxItem.medid = relPatientMedication.MedicationSIG.FDB_MEDID;
                }
                changeRxItem.RelPatientMedicationUid = relPatientMedication.RelPatientMedicationUid;
                changeRxItem.MedicationSIGUid = relPatientMedication.MedicationSIGUid;

                // The original visit supplies the service site only if neither the stored value
                // nor the SPI lookup produced one.
                var relVisitMedication = new RelVisitMedicationFactory(objectContext).FindObject(relPatientMedication.RelVisitMedicationUid);
                if (changeRxItem.ServiceSiteUid == Guid.Empty && relVisitMedication != null)
                {
                    changeRxItem.ServiceSiteUid = relVisitMedication.Visit.ServiceSiteUid;
                }
            }

            // Service site precedence overall: stored value, provider SPI, original visit,
            // patient's site, provider default. For example, with no SPI match and no original
            // prescription, the patient's ServiceSiteUid is used.
            if (changeRxItem.ServiceSiteUid == Guid.Empty && patientUid != Guid.Empty)
            {
                var pat = new PatientFactory(objectContext).FindObject(patientUid);
                if (pat != null)
                {
                    changeRxItem.ServiceSiteUid = pat.ServiceSiteUid;
                }
            }

            if (changeRxItem.ServiceSiteUid == Guid.Empty && changeRxItem.ProviderUid != Guid.Empty)
            {
                var prvdr = new ProviderFactory(objectContext).FindObject(changeRxItem.ProviderUid);
                if (prvdr != null && prvdr.DefaultServiceSiteUid != Guid.Empty)
                {
                    changeRxItem.ServiceSiteUid = prvdr.DefaultServiceSiteUid;
                }
            }

            // The original prescription's pharmacy is reused only when it maps to the same master
            // pharmacy as the request. Otherwise the local pharmacy is derived from
            // MasterPharmacyUid.
            if (relPatientMedication != null && relPatientMedication.MedicationSIG.PharmacyUid != Guid.Empty && relPatientMedication.MedicationSIG.Pharmacy.MasterPharmacyUid == changeRxItem.MasterPharmacyUid)
            {
                changeRxItem.PharmacyUid = relPatientMedication.MedicationSIG.PharmacyUid;
            }
            else
            {
                changeRxItem.PharmacyUid = this.GetPharmacyFromMasterPharmacy(objectContext, changeRxItem.MasterPharmacyUid);
            }

            // rxMessage and its body may be missing, so they are read with null checks, like the
            // guarded lookups above.
            changeRxItem.RequestSupervisingProviderUid = _prescribeService.MatchRxProvider(objectContext, rxMessage?.Body?.Supervisor);
            // The current supervising provider starts out equal to the one named in the request.
            changeRxItem.SupervisingProviderUid = changeRxItem.RequestSupervisingProviderUid;

            // Refills come from the prescribed medication, or from the dispensed one only when
            // prescribed has no entries, and only the first value is read. For example, "3" gives
            // 3, while "abc" falls back to the original SIG's RefillQuantityNull. With no usable
            // source, the value stays null from the reset.
            if (rxMessage != null && rxMessage.Body != null && rxMessage.Body.MedicationPrescribed != null && rxMessage.Body.MedicationPrescribed.NumberOfRefills != null && rxMessage.Body.MedicationPrescribed.NumberOfRefills.Length != 0)
            {
                if (short.TryParse(rxMessage.Body.MedicationPrescribed.NumberOfRefills[0], out short refillQty))
                {
                    changeRxItem.RefillQuantity = refillQty;
                }
                else if (relPatientMedication != null && relPatientMedication.MedicationSIGUid != Guid.Empty)
                {
                    changeRxItem.RefillQuantity = relPatientMedication.MedicationSIG.RefillQuantityNull;
                }
            }
            else if (rxMessage != null && rxMessage.Body != null && rxMessage.Body.MedicationDispensed != null && rxMessage.Body.MedicationDispensed.NumberOfRefills != null && rxMessage.Body.MedicationDispensed.NumberOfRefills.Length != 0)
            {
                if (short.TryParse(rxMessage.Body.MedicationDispensed.NumberOfRefills[0], out short refillQty))
                {
                    changeRxItem.RefillQuantity = refillQty;
                }
                else if (relPatientMedication != null && relPatientMedication.MedicationSIGUid != Guid.Empty)
                {
                    changeRxItem.RefillQuantity = relPatientMedication.MedicationSIG.RefillQuantityNull;
                }
            }

            // Substitution code "0" clears DAW and "1" sets it. Any other non-empty code copies
            // DispenseAsWritten from the matched SIG, or leaves false from the reset if there is
            // no match. Prescribed is checked before dispensed, as for refills.
            if (rxMessage != null && rxMessage.Body != null && rxMessage.Body.MedicationPrescribed != null && !string.IsNullOrEmpty(rxMessage.Body.MedicationPrescribed.Substitutions))
            {
                switch (rxMessage.Body.MedicationPrescribed.Substitutions)
                {
                    case "0":
                        changeRxItem.DAW = false;
                        break;
                    case "1":
                        changeRxItem.DAW = true;
                        break;
                    default:
                        if (relPatientMedication != null && relPatientMedication.MedicationSIGUid != Guid.Empty)
                        {
                            changeRxItem.DAW = relPatientMedication.MedicationSIG.DispenseAsWritten;
                        }
                        break;
                }
            }
            else if (rxMessage != null && rxMessage.Body != null && rxMessage.Body.MedicationDispensed != null && !string.IsNullOrEmpty(rxMessage.Body.MedicationDispensed.Substitutions))
            {
                switch (rxMessage.Body.MedicationDispensed.Substitutions)
                {
                    case "0":
                        changeRxItem.DAW = false;
                        break;
                    case "1":
                        changeRxItem.DAW = true;
                        break;
                    default:
                        if (relPatientMedication != null && relPatientMedication.MedicationSIGUid != Guid.Empty)
                        {
                            changeRxItem.DAW = relPatientMedication.MedicationSIG.DispenseAsWritten;
                        }
                        break;
                }
            }

            // Both values are null when rxMessage or its body is missing.
            changeRxItem.PharmacyRequestType = rxMessage?.Body?.GetChangeRequestType();
            changeRxItem.PharmacyRequestNote = rxMessage?.Body?.GetChangeRequestNote();
            // This type can only match when rxMessage and Body exist, so the direct Body access
            // below is reached only then. For other request types RxAuthorizations stays the empty
            // list from the reset.
            if (changeRxItem.PharmacyRequestType == "Prescriber Authorization")
            {
                changeRxItem.RxAuthorizations = RxAuthorization.RxAuthorizationsFactory(rxMessage.Body.MessageRequestSubCode);
            }
        }
    }
}
