/*
 * Matches an incoming pharmacy change request to the patient's medication history, fills in a
 * ChangeRxItem, and then decides whether that item can be accepted. InitializeChangeRx resolves
 * the item's medication, medid, pharmacy, supervising provider, refill count, substitution flag
 * and request type and note. SetChangeRxWarnings later reads those same item fields. It either
 * resets the item with one blocking warning, or sets CanAccept and appends advisory warnings.
 * findOriginalRx locates the original prescription through outbound new-prescription and
 * refill-response messages, then through earlier refill requests, while GetViewFindNDC loads the
 * NDC rows used by the later-discontinue check.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Neo.Core;
using Neo.Framework;

using System.Xml.Serialization;
using System.Security.Cryptography;

using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;

namespace FrameworkBO.Util.NCPDP
{
    public partial class ePrescribeUtil
    {
        /// <summary>
        /// Does nothing without a patient. An item already linked to a medication of this patient
        /// keeps its links and is left untouched. Otherwise the item is reset and rebuilt from the
        /// request message, the original prescription or history, and the pharmacy and provider
        /// tables.
        /// </summary>
        static private void InitializeChangeRx(ObjectContext objectContext, MessageChangeRxData.ChangeRxItem changeRxItem, Guid patientUid)
        {
            if (patientUid == Guid.Empty)
                return;

            // A stored medication that belongs to a different patient is unlinked, together with
            // its SIG, so matching starts again below. If the record is not found at all, the uid
            // stays set.
            if (changeRxItem.RelPatientMedicationUid != Guid.Empty)
            {
                RelPatientMedication currentRelPatientMedication = new RelPatientMedicationFactory(objectContext).FindObject(changeRxItem.RelPatientMedicationUid);
                if (currentRelPatientMedication != null && currentRelPatientMedication.PatientUid != patientUid)
                {
                    changeRxItem.RelPatientMedicationUid = Guid.Empty;
                    changeRxItem.MedicationSIGUid = Guid.Empty;
                }
            }
            // A uid that survives the ownership check counts as an existing match, so the method
            // stops here and earlier selections are not overwritten by the reset below.
            if (changeRxItem.RelPatientMedicationUid != Guid.Empty)
                return;

            ResetChangeRx(changeRxItem);

            RxMessage<RxChangeRequest> rxMessage = changeRxItem.RxMessageFromChangeRxRequest;
            string ndc = rxMessage?.Body?.MedicationPrescribed.GetNDC();
            int? medid = rxMessage?.Body?.MedicationPrescribed.GetMedId(objectContext);
            // medid is only assigned when the message yields one; otherwise the matched SIG may
            // supply it further down.
            if (medid != null)
                changeRxItem.medid = (int)medid;

            // An exact match on the prescriber order number, relates-to message id or reference
            // number is tried first; the NDC-based history search is only the fallback.
            RelPatientMedication relPatientMedication = findOriginalRx(objectContext, patientUid,
                changeRxItem.RequestInfo.PrescriberOrderNumber, changeRxItem.RequestInfo.RelatesToMessageID, changeRxItem.RequestInfo.RxReferenceNumber,
                changeRxItem.MasterPharmacyUid);

            if (relPatientMedication == null)
            {
                relPatientMedication = findHistoryRx(objectContext, patientUid, ndc, true);
            }

            if (relPatientMedication != null)
            {
                // The message's medid wins; the SIG's FDB_MEDID only fills a gap, and values of 0
                // or less count as none.
                if (changeRxItem.medid == null && relPatientMedication.MedicationSIG.FDB_MEDID > 0)
                    changeRxItem.medid = relPatientMedication.MedicationSIG.FDB_MEDID;

                changeRxItem.RelPatientMedicationUid = relPatientMedication.RelPatientMedicationUid;
                changeRxItem.MedicationSIGUid = relPatientMedication.MedicationSIGUid;
                // The service site comes from the visit on which the original medication was
                // recorded.
                RelVisitMedication relVisitMedication = new RelVisitMedicationFactory(objectContext).FindObject(relPatientMedication.RelVisitMedicationUid);
                if (relVisitMedication != null)
                    changeRxItem.ServiceSiteUid = relVisitMedication.Visit.ServiceSiteUid;
            }

            // The original SIG's pharmacy is reused only when it maps to the same master pharmacy
            // as the requesting one; otherwise a local pharmacy record for that master pharmacy is
            // chosen.
            if (relPatientMedication != null && relPatientMedication.MedicationSIG.PharmacyUid != Guid.Empty && relPatientMedication.MedicationSIG.Pharmacy.MasterPharmacyUid == changeRxItem.MasterPharmacyUid)
            {
                changeRxItem.PharmacyUid = relPatientMedication.MedicationSIG.PharmacyUid;
            }
            else
            {
                IEntityObjectList<ListPharmacy> listPharmacy = new ListPharmacyFactory(objectContext).Find("MasterPharmacyUid = {0}", changeRxItem.MasterPharmacyUid);
                // With no local pharmacy the method returns here, so the supervisor, refills, DAW
                // and request type and note are not set, and PharmacyUid stays empty.
                if (listPharmacy == null)
                    return;
                else if (listPharmacy.Count == 0)
                    return;
                else if (listPharmacy.Count == 1)
                    changeRxItem.PharmacyUid = listPharmacy[0].PharmacyUid;
                else
                {
                    // Several candidates are ordered newest-modified first, and the first active
                    // one wins. Example: A is inactive and modified latest, B is active and older,
                    // so B is chosen. If all are inactive, the newest one is used.
                    listPharmacy.Sort("LastModifiedDate", SortDirection.Descending);
                    List<ListPharmacy> tmpList = new List<ListPharmacy>();
                    foreach (ListPharmacy o in listPharmacy)
                    {
                        if (!o.Inactive)
                        {
                            tmpList.Add(o);
                        }
                    }
                    if (tmpList.Count > 0)
                        changeRxItem.PharmacyUid = tmpList[0].PharmacyUid;
                    else
                        changeRxItem.PharmacyUid = listPharmacy[0].PharmacyUid;
                }
            }

            // Cleared first so the NPI lookup runs, and the DEA lookup runs only when NPI produced
            // no provider.
            changeRxItem.RequestSupervisingProviderUid = Guid.Empty;
            if (rxMessage?.Body?.Supervisor != null)
            {
                string supervisorLastName = rxMessage.Body.Supervisor?.Person?.Name?.LastName;
                string supervisorFirstName = rxMessage.Body.Supervisor?.Person?.Name?.FirstName;
                string supervisorNPI = rxMessage.Body.Supervisor?.GetIdentification(cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxIdentification.RxIdentificationItem.RxIdentificationType.NPI);
                string supervisorDEA = rxMessage.Body.Supervisor?.GetIdentification(cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxIdentification.RxIdentificationItem.RxIdentificationType.DEANumber);

                if (changeRxItem.RequestSupervisingProviderUid == Guid.Empty && !string.IsNullOrEmpty(supervisorNPI))
                {
                    // Finds NPI claim-format values equal to the supervisor's NPI that are
                    // attached to a provider.
                    IEntityObjectList<ClaimFormatValue> claimFormatValueFindList = new ClaimFormatValueFactory(objectContext).Find("ClaimFormatValueTypeUid = {0} and Value = {1} and ProviderUid != {2}"
                        , SystemGuid.NPIClaimFormatValueTypeUid, supervisorNPI, Guid.Empty);
                    if (claimFormatValueFindList.Count > 0)
                    {
                        // The match is accepted only when every row points to one provider. Two
                        // rows for the same provider give that provider. Rows for two different
                        // providers are ambiguous, so the uid stays empty and the DEA number is
                        // tried.
                        bool same = true;
                        foreach (ClaimFormatValue claimFormatValue in claimFormatValueFindList)
                        {
                            if (claimFormatValue.ProviderUid != claimFormatValueFindList[0].ProviderUid)
                            {
                                same = false;
                            }
                        }
                        if (same)
                        {
                            changeRxItem.RequestSupervisingProviderUid = claimFormatValueFindList[0].ProviderUid;
                        }

                    }
                }

                if (changeRxItem.RequestSupervisingProviderUid == Guid.Empty && !string.IsNullOrEmpty(supervisorDEA))
                {
                    // Same unanimity rule as the NPI lookup, applied to DEA claim-format values.
                    IEntityObjectList<ClaimFormatValue> claimFormatValueFindList = new ClaimFormatValueFactory(objectContext).Find("ClaimFormatValueTypeUid = {0} and Value = {1} and ProviderUid != {2}"
                        , SystemGuid.DEAClaimFormatValueTypeUid, supervisorDEA, Guid.Empty);
                    if (claimFormatValueFindList.Count > 0)
                    {
                        bool same = true;
                        foreach (ClaimFormatValue claimFormatValue in claimFormatValueFindList)
                        {
                            if (claimFormatValue.ProviderUid != claimFormatValueFindList[0].ProviderUid)
                            {
                                same = false;
                            }
                        }
                        if (same)
                        {
                            changeRxItem.RequestSupervisingProviderUid = claimFormatValueFindList[0].ProviderUid;
                        }
                    }
                }
            }
            // The working supervising provider starts as the one inferred from the request, or
            // Guid.Empty when none was found.
            changeRxItem.SupervisingProviderUid = changeRxItem.RequestSupervisingProviderUid;

            // Only the first NumberOfRefills entry is read. When the refill field is absent,
            // RefillQuantity is left as it was.
            if (rxMessage != null && rxMessage.Body != null && rxMessage.Body.MedicationPrescribed != null && rxMessage.Body.MedicationPrescribed.NumberOfRefills != null && rxMessage.Body.MedicationPrescribed.NumberOfRefills.Length > 0)
            {
                short refillQuantity;
                // A value that does not parse as a short falls back to the original SIG's refill
                // quantity, if a SIG exists.
                if (short.TryParse(rxMessage.Body.MedicationPrescribed.NumberOfRefills[0], out refillQuantity))
                    changeRxItem.RefillQuantity = refillQuantity;
                else if (relPatientMedication != null && relPatientMedication.MedicationSIGUid != Guid.Empty)
                    changeRxItem.RefillQuantity = relPatientMedication.MedicationSIG.RefillQuantityNull;
            }

            if (rxMessage != null && rxMessage.Body != null && rxMessage.Body.MedicationPrescribed != null && !string.IsNullOrEmpty(rxMessage.Body.MedicationPrescribed.Substitutions))
            {
                // "0" means substitution allowed and "1" means dispense as written. Any other code
                // falls back to the original SIG's setting, and DAW stays unchanged when there is
                // no SIG.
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
                            changeRxItem.DAW = relPatientMedication.MedicationSIG.DispenseAsWritten;
                        break;
                }
            }

            // Always assigned; both become null when the message or its body is missing.
            changeRxItem.PharmacyRequestType = rxMessage?.Body?.GetChangeRequestType();
            changeRxItem.PharmacyRequestNote = rxMessage?.Body?.GetChangeRequestNote();
        }

        /// <summary>
        /// Runs checks in a fixed order. The first failing check resets the item, adds exactly one
        /// warning and returns. Only when all checks pass is CanAccept set, after which advisory
        /// warnings accumulate without blocking.
        /// </summary>
        static void SetChangeRxWarnings(Neo.Core.ObjectContext objectContext, MessageChangeRxData.ChangeRxItem changeRxItem, Guid patientUid, DateTime messageCreatedDateTime)
        {
            if (patientUid == Guid.Empty)
            {
                ResetChangeRx(changeRxItem);
                changeRxItem.Warnings.Add("Patient not selected.");
                return;
            }

            // An item left unmatched by InitializeChangeRx stops here.
            if (changeRxItem.RelPatientMedicationUid == Guid.Empty)
            {
                ResetChangeRx(changeRxItem);
                changeRxItem.Warnings.Add("Unable to match change request with medication history for the patient.");
                return;
            }

            RelPatientMedication relPatientMedication = new RelPatientMedicationFactory(objectContext).FindObject(changeRxItem.RelPatientMedicationUid);
            // Repeats findOriginalRx's eligibility rules: a prescribed visit medication, a real
            // SIG, not a sample, exactly one SIG detail, and not a user-defined drug. This matters
            // because a uid kept by InitializeChangeRx's early return was only checked for patient
            // ownership.
            if (relPatientMedication == null || relPatientMedication.PatientUid != patientUid || relPatientMedication.RelVisitMedicationUid == Guid.Empty ||
                !relPatientMedication.RelVisitMedication.Prescribed || relPatientMedication.MedicationSIGUid == Guid.Empty || relPatientMedication.MedicationSIG.IsSampleGiven ||
                relPatientMedication.MedicationSIG.SIGDetailMedicationSIG.Count != 1 || relPatientMedication.MedicationSIG.SIGDetailMedicationSIG[0].IsUserDefinedDrug)
            {
                ResetChangeRx(changeRxItem);
                changeRxItem.Warnings.Add("Unable to match change request with medication history for the patient.");
                return;
            }
            // A SIG without a positive FDB medid cannot be changed and blocks acceptance.
            if (relPatientMedication.MedicationSIG.FDB_MEDID <= 0)
            {
                ResetChangeRx(changeRxItem);
                changeRxItem.Warnings.Add("Unable to match request to an FDB medication.");
                return;
            }

            // The local pharmacy, master pharmacy and clearinghouse ids must all be set.
            if (changeRxItem.PharmacyUid == Guid.Empty || changeRxItem.MasterPharmacyUid == Guid.Empty || changeRxItem.PharmacyClearinghouseUid == Guid.Empty)
            {
                ResetChangeRx(changeRxItem);
                changeRxItem.Warnings.Add("Pharmacy not available.");
                return;
            }

            if (changeRxItem.ProviderUid == Guid.Empty)
            {
                ResetChangeRx(changeRxItem);
                changeRxItem.Warnings.Add("Provider not available.");
                return;
            }

            Provider provider = new ProviderFactory(objectContext).FindObject(changeRxItem.ProviderUid);
            // The provider, its person and its user record must all exist and be active; a missing
            // user record is treated like an inactive one.
            if (provider == null || provider.Inactive || provider.Person.Inactive || provider.Person.UserPRMPerson == null || provider.Person.UserPRMPerson.Inactive)
            {
                ResetChangeRx(changeRxItem);
                changeRxItem.Warnings.Add("Provider is inactive.");
                return;
            }

            // A supervising provider is only checked for existence, not for being active.
            if (changeRxItem.SupervisingProviderUid != Guid.Empty)
            {
                Provider supervisingProvider = new ProviderFactory(objectContext).FindObject(changeRxItem.SupervisingProviderUid);
                if (supervisingProvider == null)
                {
                    ResetChangeRx(changeRxItem);
                    changeRxItem.Warnings.Add("Supervisor not available.");
                    return;
                }
            }

            // Everything after this point only adds advisory warnings; CanAccept stays true.
            changeRxItem.CanAccept = true;

            // Discontinuation because of a refill is excluded; any other reason warns, with the
            // medication notes appended in parentheses when present.
            if (relPatientMedication.MedicationSIG.DiscontinueReasonUid != Guid.Empty && relPatientMedication.MedicationSIG.DiscontinueReasonUid != SystemGuid.DiscontinueReason_Refilled)
            {
                changeRxItem.Warnings.Add($"Warning: Requested medication being changed was Discontinued.  Reason: {relPatientMedication.MedicationSIG.DiscontinueReason.Name} {(!string.IsNullOrEmpty(relPatientMedication.Notes) ? "(" + relPatientMedication.Notes + ")" : "")}");
            }

            RxMessage<RxChangeRequest> rxMessage = changeRxItem.RxMessageFromChangeRxRequest;
            string ndc = rxMessage?.Body?.MedicationPrescribed.GetNDC();
            string warning = string.Empty;

            // NDC rows for the message's NDC feed checkForLaterDiscontinue, which reports through
            // the ref string; an empty string means nothing to add.
            IEntityObjectList<ViewFindNDC> viewFindNDCList = GetViewFindNDC(objectContext, ndc);
            checkForLaterDiscontinue(relPatientMedication.RelPatientMedicationUid, relPatientMedication, viewFindNDCList, ref warning);
            if (!string.IsNullOrEmpty(warning))
            {
                changeRxItem.Warnings.Add(warning);
            }

            // The first dispensable row for the medid is checked. A status code other than "0", or
            // any obsolete date, flags the medication as obsolete.
            FDB_Dispensable fdb_Dispensable = new FDB_DispensableFactory(objectContext).FindFirst("medid = {0}", relPatientMedication.MedicationSIG.FDB_MEDID);
            if (fdb_Dispensable != null)
            {
                if (fdb_Dispensable.statuscode != "0" || !string.IsNullOrEmpty(fdb_Dispensable.obsoletedate))
                {
                    changeRxItem.Warnings.Add("Requested medication being refilled is obsolete.");
                }
            }

            // A non-empty uid identifies a later prescription in the same drug class. Its SIG text
            // is appended when one is available.
            Guid conflictPatientMedicationUid = automapMedicationNDCConflict(relPatientMedication, ndc);
            if (conflictPatientMedicationUid != Guid.Empty)
            {
                RelPatientMedication pm = new RelPatientMedicationFactory(objectContext).FindObject(conflictPatientMedicationUid);
                if (pm != null)
                {
                    changeRxItem.Warnings.Add($"A prescription within the same drug class was prescribed after the date of the requested medication being refilled.  {(pm.MedicationSIGUid != Guid.Empty && !string.IsNullOrEmpty(pm.MedicationSIG.FullTextSIG) ? "(" + pm.MedicationSIG.FullTextSIG + ")" : "")}");
                }
            }

            // Example: with hoursStale 48 and a message created 50 hours ago, now minus 48 hours
            // is later than the creation time, so the warning is added. The comparison uses local
            // DateTime.Now.
            int hoursStale = GetRefillResponseHoursStale(objectContext);
            if (DateTime.Now.AddHours(-hoursStale) > messageCreatedDateTime)
            {
                changeRxItem.Warnings.Add($"Elapsed time for refill request exceeds best practices of responding within {hoursStale} hours.");
            }

            return;
        }

        /// <summary>
        /// Returns the newest eligible patient medication linked to the request's identifiers, or
        /// null when none qualifies.
        /// </summary>
        private static RelPatientMedication findOriginalRx(ObjectContext objectContext, Guid patientUid, string prescriberOrderNumber, string relatesToMessageID, string rxReferenceNumber, Guid masterPharmacyUid)
        {
            // Blank identifiers are replaced with a run of 100 dashes, so an empty value is never
            // used as a match key against stored order numbers or reference numbers.
            if (string.IsNullOrEmpty(prescriberOrderNumber))
                prescriberOrderNumber = new string('-', 100);
            if (string.IsNullOrEmpty(relatesToMessageID))
                relatesToMessageID = new string('-', 100);
            if (string.IsNullOrEmpty(rxReferenceNumber))
                rxReferenceNumber = new string('-', 100);

            // find original new prescriptions
            IEntityObjectList<eRxOutbound> eRxOutboundList = new eRxOutboundFactory(objectContext).Find
            (
                "eRxMessageTypeUid IN({0}, {1}) and OrderNumber IN({2}, {3})",
                SystemGuid.eRxMessageType_new_rx, SystemGuid.eRxMessageType_refill_response, prescriberOrderNumber, relatesToMessageID
            );
            eRxOutboundList.Sort("OrderDateTimeNull", SortDirection.Descending); // even though unlikely, since uniqueness is relative to pharmacy, we can have duplicate unique ids

            // Messages without a visit medication are skipped. For each remaining message, this
            // patient's medications for that visit medication are checked newest ActiveDate first,
            // and the first eligible one is returned at once.
            foreach (eRxOutbound eRxOutbound in eRxOutboundList)
            {
                if (eRxOutbound.RelVisitMedicationUid != Guid.Empty)
                {
                    IEntityObjectList<RelPatientMedication> relPatientMedicationList = new RelPatientMedicationFactory(objectContext).Find
                    (
                        "PatientUid = {0} and RelVisitMedicationUid = {1}",
                        patientUid, eRxOutbound.RelVisitMedicationUid
                    );
                    relPatientMedicationList.Sort("ActiveDate", SortDirection.Descending);

                    foreach (RelPatientMedication relPatientMedication in relPatientMedicationList)
                    {
                        // The patient and visit are re-checked in memory even though the query
                        // filtered on them. The eligibility rules match those in
                        // SetChangeRxWarnings.
                        if (relPatientMedication.PatientUid == patientUid && relPatientMedication.RelVisitMedicationUid != Guid.Empty && relPatientMedication.RelVisitMedication.Prescribed
                             && relPatientMedication.MedicationSIGUid != Guid.Empty && !relPatientMedication.MedicationSIG.IsSampleGiven &&
                            relPatientMedication.MedicationSIG.SIGDetailMedicationSIG.Count == 1 && !relPatientMedication.MedicationSIG.SIGDetailMedicationSIG[0].IsUserDefinedDrug)
                        {
                            return relPatientMedication;
                        }
                    }
                }
            }

            // try to find any previous refill request from any patient
            IEntityObjectList<MessageERxRefillRequest> messageERxRefillRequestList = new MessageERxRefillRequestFactory(objectContext).Find
                (
                    "MasterPharmacyUid = {0} and (PrescriberOrderNumber = {1} or RxReferenceNumber = {2})",
                    masterPharmacyUid, prescriberOrderNumber, rxReferenceNumber
                );
            messageERxRefillRequestList.Sort("LastModifiedDate", SortDirection.Descending); // even though unlikely, since uniqueness is relative to pharmacy, we can have duplicate unique ids

            // Second pass over earlier refill requests from the same master pharmacy, matched by
            // order number or reference number, yet only medications of this patient are accepted.
            foreach (MessageERxRefillRequest messageERxRefillRequest in messageERxRefillRequestList)
            {
                if (messageERxRefillRequest.RelVisitMedicationUid != Guid.Empty)
                {
                    IEntityObjectList<RelPatientMedication> relPatientMedicationList = new RelPatientMedicationFactory(objectContext).Find
                   (
                       "PatientUid = {0} and RelVisitMedicationUid = {1}",
                       patientUid, messageERxRefillRequest.RelVisitMedicationUid
                   );
                    relPatientMedicationList.Sort("ActiveDate", SortDirection.Descending);

                    foreach (RelPatientMedication relPatientMedication in relPatientMedicationList)
                    {
                        if (relPatientMedication.PatientUid == patientUid && relPatientMedication.RelVisitMedicationUid != Guid.Empty && relPatientMedication.RelVisitMedication.Prescribed
                             && relPatientMedication.MedicationSIGUid != Guid.Empty && !relPatientMedication.MedicationSIG.IsSampleGiven &&
                           relPatientMedication.MedicationSIG.SIGDetailMedicationSIG.Count == 1 && !relPatientMedication.MedicationSIG.SIGDetailMedicationSIG[0].IsUserDefinedDrug)
                        {
                            return relPatientMedication;
                        }
                    }
                }
            }

            // Null sends InitializeChangeRx to the NDC-based history search.
            return null;
        }

        private static IEntityObjectList<ViewFindNDC> GetViewFindNDC(ObjectContext objectContext, string ndc)
        {
            ViewFindNDCFactory viewFindNDCFactory = new ViewFindNDCFactory(objectContext);
            // Runs the LoadViewFindNDC procedure with @ndc; the ndc passed in is null when the
            // message carries none.
            return viewFindNDCFactory.FetchEntityList("LoadViewFindNDC", new object[] { "@ndc", ndc });
        }
    }
}
