/*
 * Builds data for NCPDP prescription messages about a patient medication. It collects the active
 * diagnoses and problems linked to the medication's SIG as DTOs, picks a local pharmacy for a
 * master pharmacy, and prepares a CancelRx transmission. SendCancelRx validates through
 * _prescribeService and copies the pharmacy, provider, user and site ids onto rpm.DataXML. It then
 * resolves the order number and Rx reference number from several earlier message sources, with
 * later sources overwriting earlier ones. Finally it creates a TransmissionOutbound, stamps its id
 * back into rpm.DataXML.TransmissionInfo, and only after that generates the raw XML from rpm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Common;
using AppService.Core.Models.Patients;
using AppService.Frameworks.Core.Extensions;
using FrameworkBO.Util.NCPDPD;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using StructureMap;
using IContainer = StructureMap.IContainer;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public partial class PrescribeClientService : IPrescribeClientService
    {
        /// <summary>
        /// Returns DTOs for the active diagnoses and problems attached to the medication's SIG. It
        /// returns null rather than an empty list when rpm or its SIG is missing or nothing
        /// matches. Diagnoses match patient history by ICD-10 code on non-problem rows; problems
        /// match by DiseaseUid on problem rows.
        /// </summary>
        private List<PatientProblemDiagnosisDto> ProblemsFromMedicationRequested(RelPatientMedication rpm)
        {
            if (rpm == null)
                return null;

            if (rpm.MedicationSIG == null)
                return null;

            List<PatientProblemDiagnosisDto> dtos = new List<PatientProblemDiagnosisDto>();
            // Loads the patient's current, non-deleted history rows once. Both loops below scan
            // this same list for each linked item, so the work grows with links times history
            // rows.
            IEntityObjectList<PatientProblemDiagnosisHistory> history = new PatientProblemDiagnosisHistoryFactory(rpm.Context).Find("PatientUid = {0} and IsCurrentHistoryRow = 1 and  IsDelete = 0", rpm.PatientUid);

            var relMedicationDiags = rpm.MedicationSIG.RelMedicationDiagnosisMedicationSIG;
            // If the medication's own SIG has no diagnosis links (null or empty), this falls back
            // to the SIG of the related visit medication. That fallback may still be null, which
            // the next check handles.
            if (relMedicationDiags == null || relMedicationDiags.Count == 0)
                relMedicationDiags = rpm?.RelVisitMedication?.MedicationSIG?.RelMedicationDiagnosisMedicationSIG;

            if (relMedicationDiags != null)
            {
                foreach (var medicationDiag in relMedicationDiags)
                {
                    // Skips deleted links and links without an ICD-10 code, since the code is the
                    // only key used to find the matching history row.
                    if (!string.IsNullOrEmpty(medicationDiag.Code10) && !medicationDiag.IsDelete)
                    {
                        foreach (var patHistory in history)
                        {
                            // Only active history rows flagged as not being patient problems count
                            // here. Problem rows are handled by the second loop, so one row never
                            // satisfies both.
                            if (patHistory.Code10 == medicationDiag.Code10 && patHistory.IsActive && !patHistory.IsPatientProblem)
                            {
                                // Description, DisplayOrder and both ICD codes come from the
                                // medication link, while dates, onset data and visit fields come
                                // from the history row. When VisitUid is empty the visit is not
                                // read: VisitIsCompleted is false and VisitTypeId is null. Onset
                                // fields fall back to Guid.Empty or empty strings when no time
                                // frame is set, but Duration falls back to null.
                                dtos.Add(new PatientProblemDiagnosisDto()
                                {
                                    Date = patHistory.ActiveDate.DateTime
                                    ,
                                    Description = medicationDiag.CodeDescription
                                    ,
                                    DiagnosisId = null
                                    ,
                                    DiseaseId = patHistory.DiseaseUid
                                    ,
                                    DisplayOrder = medicationDiag.DisplayOrder
                                    ,
                                    Duration = patHistory.OnsetTimeFrame != null ? patHistory.OnsetTimeFrame.Value : null
                                    ,
                                    Icd10Code = medicationDiag.Code10
                                    ,
                                    Icd9Code = medicationDiag.Code9
                                    ,
                                    IsActive = patHistory.IsActive
                                    ,
                                    IsProblem = patHistory.IsPatientProblem
                                    ,
                                    ItemId = patHistory.DiseaseUid
                                    ,
                                    Name = patHistory.Name
                                    ,
                                    Notes = patHistory.Notes
                                    ,
                                    OnsetTimeFrameId = patHistory.OnsetTimeFrame != null ? patHistory.OnsetTimeFrame.TimeFrameUid : Guid.Empty
                                    ,
                                    OnsetTimeFrameValue = patHistory.OnsetTimeFrame != null ? patHistory.OnsetTimeFrame.Value : string.Empty
                                    ,
                                    OnsetTimeFrameAnswer = patHistory.OnsetTimeFrame != null ? patHistory.OnsetTimeFrame.Answer : string.Empty
                                    ,
                                    OnsetTimeFrameDate = patHistory.OnsetTimeFrame != null ? patHistory.OnsetTimeFrame.FuzzyDate.HasValue ? patHistory.OnsetTimeFrame.FuzzyDate.ToString() : string.Empty : string.Empty
                                    ,
                                    Uid = patHistory.PatientProblemDiagnosisHistoryUid
                                    ,
                                    VisitId = patHistory.VisitUid
                                    ,
                                    VisitIsCompleted = patHistory.VisitUid != Guid.Empty ? patHistory.Visit.IsComplete : false
                                    ,
                                    VisitTypeId = patHistory.VisitUid == Guid.Empty ? (Guid?)null :  patHistory.Visit.VisitTypeUid.AsNullable()
                                });

                                // Stops at the first matching history row, so each diagnosis link
                                // yields at most one DTO even if several current rows share its
                                // code.
                                break;
                            }
                        }
                    }
                    
                }
            }

            // Uses the same fallback as for diagnoses: the visit medication's SIG supplies problem
            // links when the medication's own SIG has none.
            var relMedicationProblems = rpm.MedicationSIG.RelMedicationProblemMedicationSIG;
            if (relMedicationProblems == null || relMedicationProblems.Count == 0)
                relMedicationProblems = rpm?.RelVisitMedication?.MedicationSIG?.RelMedicationProblemMedicationSIG;

            if (relMedicationProblems != null)
            {
                foreach (var patProblem in relMedicationProblems)
                {
                    // Problem links are keyed by DiseaseUid, so a link with an empty Guid is
                    // skipped along with deleted links.
                    if (patProblem.DiseaseUid != Guid.Empty && !patProblem.IsDelete)
                    {
                        foreach (var patHistory in history)
                        {
                            if (patHistory.DiseaseUid == patProblem.DiseaseUid && patHistory.IsActive && patHistory.IsPatientProblem)
                            {
                                // Unlike the diagnosis case, the description and ICD codes are
                                // taken from the history row; only DisplayOrder comes from the
                                // link.
                                dtos.Add(new PatientProblemDiagnosisDto()
                                {
                                    Date = patHistory.ActiveDate.DateTime
                                    ,
                                    Description = patHistory.CodeDescription
                                    ,
                                    DiagnosisId = null
                                    ,
                                    DiseaseId = patHistory.DiseaseUid
                                    ,
                                    DisplayOrder = patProblem.DisplayOrder
                                    ,
                                    Duration = patHistory.OnsetTimeFrame != null ? patHistory.OnsetTimeFrame.Value : null
                                    ,
                                    Icd10Code = patHistory.Code10
                                    ,
                                    Icd9Code = patHistory.Code9
                                    ,
                                    IsActive = patHistory.IsActive
                                    ,
                                    IsProblem = patHistory.IsPatientProblem
                                    ,
                                    ItemId = patHistory.DiseaseUid
                                    ,
                                    Name = patHistory.Name
                                    ,
                                    Notes = patHistory.Notes
                                    ,
                                    OnsetTimeFrameId = patHistory.OnsetTimeFrame != null ? patHistory.OnsetTimeFrame.TimeFrameUid : Guid.Empty
                                    ,
                                    OnsetTimeFrameValue = patHistory.OnsetTimeFrame != null ? patHistory.OnsetTimeFrame.Value : string.Empty
                                    ,
                                    OnsetTimeFrameAnswer = patHistory.OnsetTimeFrame != null ? patHistory.OnsetTimeFrame.Answer : string.Empty
                                    ,
                                    OnsetTimeFrameDate = patHistory.OnsetTimeFrame != null ? patHistory.OnsetTimeFrame.FuzzyDate.HasValue ? patHistory.OnsetTimeFrame.FuzzyDate.ToString() : string.Empty : string.Empty
                                    ,
                                    Uid = patHistory.PatientProblemDiagnosisHistoryUid
                                    ,
                                    VisitId = patHistory.VisitUid
                                    ,
                                    VisitIsCompleted = patHistory.VisitUid != Guid.Empty ? patHistory.Visit.IsComplete : false
                                    ,
                                    VisitTypeId = patHistory.VisitUid == Guid.Empty ? (Guid?)null : patHistory.Visit.VisitTypeUid.AsNullable()
                                });

                                // Again only the first matching history row is used, giving at
                                // most one DTO per problem link.
                                break;
                            }
                        }
                    }

                }
            }


            // An empty result becomes null, so callers see null both for missing input and for no
            // matches.
            if (dtos.Count == 0)
                return null;

            return dtos;

        }

        /// <summary>
        /// Maps a master pharmacy to one local pharmacy id, returning Guid.Empty for an empty id or
        /// when nothing matches. A single match is returned even if it is inactive. With several
        /// matches, the most recently modified active one wins; if none is active, the most
        /// recently modified one overall wins.
        /// </summary>
        public Guid GetPharmacyFromMasterPharmacy(ObjectContext objectContext, Guid masterPharmacyUid)
        {
            if (masterPharmacyUid == Guid.Empty)
                return Guid.Empty;

            var pharmacies = new ListPharmacyFactory(objectContext).Find("MasterPharmacyUid = {0}", masterPharmacyUid);
            if (pharmacies == null)
                return Guid.Empty;

            if (pharmacies.Count == 0)
                return Guid.Empty;

            if (pharmacies.Count == 1)
                return pharmacies[0].PharmacyUid;

            // Sorting newest first makes index 0 of both lists the latest modification. Example:
            // rows modified on days 3 (inactive), 2 (active) and 1 (active) give the day-2
            // pharmacy; if all three were inactive, the day-3 one is returned.
            pharmacies.Sort("LastModifiedDate", SortDirection.DESC);
            List<ListPharmacy> activePharmacies = new List<ListPharmacy>();
            foreach (var pharmacy in pharmacies)
            {
                if (!pharmacy.Inactive)
                {
                    activePharmacies.Add(pharmacy);
                }
            }
            if (activePharmacies.Count > 0)
                return activePharmacies[0].PharmacyUid;

            return pharmacies[0].PharmacyUid;
        }

        

        /// <summary>
        /// Prepares a CancelRx for rpm and returns the new outbound object. No save or commit call
        /// appears in this method, so both the edits to rpm and the outbound stay in rpm.Context.
        /// </summary>
        public TransmissionOutbound SendCancelRx(RelPatientMedication rpm, Guid pharmacyUid, Guid providerUid, Guid supervisingProviderUid, Guid currentUserGuid, Guid serviceSiteUid)
        {
            List<string> errors;

            // A validation failure throws instead of returning, before anything on rpm is changed.
            // With errors "A" and "B", the message ends with "A; B; ".
            if (!_prescribeService.ValidateCancelRx(rpm, pharmacyUid, providerUid, supervisingProviderUid,currentUserGuid,serviceSiteUid, out errors))
            {
                throw new Exception("CancelRx does not validate:  " + string.Join("; ", errors) + "; ");
            }

            // start building info
            ListPharmacy pharmacy = new ListPharmacyFactory(rpm.Context).FindObject(pharmacyUid);
            // Records the routing ids on DataXML. The master pharmacy and clearinghouse ids are
            // read through the pharmacy loaded for pharmacyUid.
            rpm.DataXML.PharmacyUid = pharmacyUid;
            rpm.DataXML.MasterPharmacyUid = pharmacy.MasterPharmacyUid;
            rpm.DataXML.PharmacyClearinghouseUid = pharmacy.MasterPharmacy.PharmacyClearinghouseUid;
            rpm.DataXML.ProviderUid = providerUid;
            rpm.DataXML.SupervisingProviderUid = supervisingProviderUid;
            rpm.DataXML.SubmitByUid = currentUserGuid;
            rpm.DataXML.ServiceSiteUid = serviceSiteUid; 
            // Queues the eRx for transmission, sets the medication status to saved and clears any
            // earlier status message.
            rpm.DataXML.eRxStatusUid = SystemGuid.eRxQueueForTransmissionStatusUid;
           
            rpm.Status = RelPatientMedicationBase.Statuss.Savedd;
            rpm.SetProperty("StatusMessage", null);

            // Marks DataXML changed after the edits above. It is marked again after
            // TransmissionInfo is updated further down.
            rpm.DataXML.SetChanged(true);

            // Order-number sources are applied in sequence, and each later one overwrites
            // RelatesToMessageID and PrescriberOrderNumber. The order is: the original request's
            // OrderID, otherwise the new-Rx outbound records; then refill request rows; then
            // refill and change request messages. The last non-empty value found wins.
            if (!string.IsNullOrEmpty(rpm.RelVisitMedication.eRxRequest?.TransmissionInfo?.OrderID))
            {
  
                rpm.DataXML.RelatesToMessageID = rpm.RelVisitMedication.eRxRequest?.TransmissionInfo?.OrderID;
                rpm.DataXML.PrescriberOrderNumber = rpm.RelVisitMedication.eRxRequest?.TransmissionInfo?.OrderID;
            }
            else
            {
                var eRxOutboundItems = new eRxOutboundFactory(rpm.Context).Find("eRxMessageTypeUid = {0} and RelVisitMedicationUid = {1}",SystemGuid.eRxMessageType_new_rx, rpm.RelVisitMedicationUid);
                // Sorted oldest first with no break, so the latest outbound with a non-empty
                // OrderNumber ends up in DataXML. With order numbers "A", then empty, then "C",
                // the value "C" is kept.
                eRxOutboundItems.Sort("OrderDateTimeNull", SortDirection.ASC);
                foreach (var outboundItem in eRxOutboundItems)
                {
                    if (!string.IsNullOrEmpty(outboundItem.OrderNumber))
                    {
                        rpm.DataXML.RelatesToMessageID = outboundItem.OrderNumber;
                        rpm.DataXML.PrescriberOrderNumber = outboundItem.OrderNumber;
                    }
                }
                
            }

            // Refill request rows for this visit medication and patient override the order number
            // when they link to an outbound that has one. They also supply the Rx reference number
            // when it is present.
            var relOutboundRequests = new MessageERxRefillRequestFactory(rpm.Context).Find("RelVisitMedicationUid = {0} and Message.PersonUid = {1}", rpm.RelVisitMedicationUid, rpm.PatientUid);
            foreach (var request in relOutboundRequests)
            {
                if (request.eRxOutboundUid != Guid.Empty && !string.IsNullOrEmpty(request.eRxOutbound.OrderNumber))
                {
                    rpm.DataXML.RelatesToMessageID = request.eRxOutbound.OrderNumber;
                    rpm.DataXML.PrescriberOrderNumber = request.eRxOutbound.OrderNumber;
                }
                if (!string.IsNullOrEmpty(request.RxReferenceNumber))
                {
                    rpm.DataXML.RxReferenceNumber = request.RxReferenceNumber;
                }
            }

            // Fetches every refill-request and change-request message for the patient; items are
            // filtered to this visit medication below.
            DynamicQualifier q = new DynamicQualifier();
            q.AppendCondition("PersonUid",rpm.PatientUid);
            q.AppendMultipleOrCondition("MessageTypeUid",SystemGuid.RxRefillRequestMessageType,SystemGuid.eRxMessageType_rx_change_request);
            FetchSpecification<Message> fs = new FetchSpecification<Message>(rpm.Context);
            fs.Qualifier = q.Qualifer;
            var messages = rpm.Context.GetObjects<Message>(fs);
            foreach (var msg in messages)
            {
                if (msg is Message_Rx_Refill_Request)
                {
                    foreach (var msgitem in (msg as Message_Rx_Refill_Request).MessageDataXML.RxRefillItems)
                    {
                        if (msgitem.RelVisitMedicationUid == rpm.RelVisitMedicationUid)
                        {
                            if (!string.IsNullOrEmpty(msgitem.PrescriberOrderNumber))
                            {
                                rpm.DataXML.RelatesToMessageID = msgitem.PrescriberOrderNumber;
                                rpm.DataXML.PrescriberOrderNumber = msgitem.PrescriberOrderNumber;
                            }

                            if (!string.IsNullOrEmpty(msgitem.RequestInfo?.RxReferenceNumber))
                            {
                                rpm.DataXML.RxReferenceNumber = msgitem.RequestInfo?.RxReferenceNumber;
                            }
                        }
                    }
                    // The refill request has already been handled, so the change-request check is
                    // skipped for it.
                    continue;
                }

                // Change-request items follow the same overwrite rules as refill items. Among all
                // matching messages, the last one enumerated sets the final values.
                if (msg is Message_Electronic_Rx_Change_Request)
                {
                    foreach (var msgitem in (msg as Message_Electronic_Rx_Change_Request).MessageDataXML.ChangeRxItems)
                    {
                        if (msgitem.RelVisitMedicationUid == rpm.RelVisitMedicationUid)
                        {
                            if (!string.IsNullOrEmpty(msgitem.PrescriberOrderNumber))
                            {
                                rpm.DataXML.RelatesToMessageID = msgitem.PrescriberOrderNumber;
                                rpm.DataXML.PrescriberOrderNumber = msgitem.PrescriberOrderNumber;
                            }

                            if (!string.IsNullOrEmpty(msgitem.RequestInfo?.RxReferenceNumber))
                            {
                                rpm.DataXML.RxReferenceNumber = msgitem.RequestInfo?.RxReferenceNumber;
                            }
                        }
                        
                    }
                }
            }

            // The outbound's id is read right after creation and becomes the new order id below.
            TransmissionOutbound outbound = new TransmissionOutboundFactory(rpm.Context).CreateObject();
            outbound.TransmissionType = "CANRX";
            outbound.ForeignObjectUid = rpm.RelPatientMedicationUid;
            // The control XML carries only the patient medication id for the cancel.
            outbound.TransmissionControlXML = string.Format("<CancelRx><RelPatientMedicationUid>{0}</RelPatientMedicationUid></CancelRx>", rpm.RelPatientMedicationUid.ToString());
            outbound.LastModifiedDate = DateTime.Now;

            // Update RelatedObject for next time!
            rpm.DataXML.TransmissionInfo.OrderID = outbound.TransmissionOutboundUid.ToString("N");
            // OrderID holds the outbound Guid in "N" format (32 hex digits, no hyphens), while
            // OrderUid keeps the Guid itself.
            rpm.DataXML.TransmissionInfo.OrderUid = outbound.TransmissionOutboundUid;
            rpm.DataXML.TransmissionInfo.OrderDateTime = DateTime.Now;
            rpm.DataXML.SetChanged(true);

            // The generator receives rpm itself, so every value written to rpm.DataXML above has
            // to be set before this call.
            outbound.RawMessage = (new V6R1eCancelRxNorsaviaXMLGenerator().GenerateCancelRxRequest(rpm)).ToString();
            // Both this description and LastModifiedDate use local time from DateTime.Now.
            outbound.Description = "CancelRx Message Generated at " + DateTime.Now.ToString();
            return outbound;
        }
        
    }
}
