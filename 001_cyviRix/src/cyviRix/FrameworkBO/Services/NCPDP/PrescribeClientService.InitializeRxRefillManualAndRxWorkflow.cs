/*
 * Prepares manual refill request items and resolves queued prescription workflow entries on visit
 * medications. InitializeRxRefillManual fills a refill item's medication, pharmacy, service site
 * and supervisor fields from the linked patient medication, its originating visit, the patient and
 * the provider. SetRxRefillWarningsManual then rebuilds the item's warning list and acceptance
 * flag from the same records. GetRxWorkflowVisitMedications loads a batch of visit medications and
 * reads each one's stored prescription payload. It then clears the workflow state, updates the
 * record in place, or replaces it with a newly added prescription, returning the resulting records
 * with an old-to-new id map. All lookups go through the object context passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Repositories.Medication;
using Neo.Core;
using Neo.Core.Qualifiers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    /// <summary>
    /// The class encapsulates the service logic used to create prescription requests (new and refill) from the external system.
    /// </summary>
    public partial class PrescribeClientService : IPrescribeClientService
    {
        /// <summary>
        /// Initializes the rx refill for a manual entry.
        /// </summary>
        /// <param name="objectContext">The xObject Context<</param>
        /// <param name="rxRefillItem">A rx refill item.<</param>
        /// <param name="patientUid">The patient uid.<</param>
        private void InitializeRxRefillManual(ObjectContext objectContext, MessageRxRefillData.RxRefillItem rxRefillItem, Guid patientUid)
        {
            // An empty patient leaves the item untouched, including IsInitialized, so a later call
            // with a selected patient still initializes it.
            if (patientUid == Guid.Empty)
            {
                return;
            }

            // If the item was initialized earlier against a medication belonging to another
            // patient, clearing MedicationSIGUid and IsInitialized forces the initialization below
            // to run again for the current patient; a medication that cannot be found clears
            // nothing.
            if (rxRefillItem.RelPatientMedicationUid != Guid.Empty)
            {
                RelPatientMedication priorRelPatientMedication = new RelPatientMedicationFactory(objectContext).FindObject(rxRefillItem.RelPatientMedicationUid);

                if (priorRelPatientMedication != null && priorRelPatientMedication.PatientUid != patientUid)
                {
                    rxRefillItem.MedicationSIGUid = Guid.Empty;
                    rxRefillItem.IsInitialized = false;
                }
            }

            // Items already initialized keep their current values, so repeated calls do not
            // overwrite them.
            if (rxRefillItem.IsInitialized)
            {
                return;
            }

            ResetRxRefill(rxRefillItem);

            // The flag is set before the lookups, so the item counts as initialized even when the
            // medication check below returns early.
            rxRefillItem.IsInitialized = true;

            Provider provider = null;
            RelPatientMedication relPatientMedication = null;
            RelVisitMedication rvm = null;

            // The provider may be null; it is only used at the end as the last service site
            // fallback.
            provider = new ProviderFactory(objectContext).FindObject(rxRefillItem.ProviderUid);

            if (rxRefillItem.RelPatientMedicationUid != Guid.Empty)
            {
                relPatientMedication = new RelPatientMedicationFactory(objectContext).FindObject(rxRefillItem.RelPatientMedicationUid);

                // A missing or other-patient medication returns here with IsInitialized already
                // true, skipping the pharmacy ids, the service site fallbacks and the request type
                // and note assignments.
                if (relPatientMedication == null || relPatientMedication.PatientUid != patientUid)
                {
                    return;
                }

                rxRefillItem.MedicationSIGUid = relPatientMedication.MedicationSIGUid;

                // medid is only replaced when the prescription has a positive value, while rmid is
                // copied in its nullable form every time.
                if (relPatientMedication.MedicationSIG.FDB_MEDID > 0)
                {
                    rxRefillItem.medid = relPatientMedication.MedicationSIG.FDB_MEDID;
                }
                rxRefillItem.rmid = relPatientMedication.MedicationSIG.FDB_RMIDNull;

                // The prescription's pharmacy fills the item only when the item has none. The
                // master pharmacy is copied only when both refer to the same pharmacy. For
                // example, an item already set to pharmacy A against a prescription at pharmacy B
                // keeps A, and its master pharmacy is resolved below.
                if (relPatientMedication.MedicationSIG.Pharmacy != null)
                {
                    if (rxRefillItem.PharmacyUid == Guid.Empty)
                    {
                        rxRefillItem.PharmacyUid = relPatientMedication.MedicationSIG.Pharmacy.PharmacyUid;
                    }

                    if (rxRefillItem.PharmacyUid == relPatientMedication.MedicationSIG.Pharmacy.PharmacyUid)
                    {
                        rxRefillItem.MasterPharmacyUid = relPatientMedication.MedicationSIG.Pharmacy.MasterPharmacyUid;
                    }
                }

                rxRefillItem.DAW = relPatientMedication.MedicationSIG.DispenseAsWritten;
                // Refill quantity starts at zero rather than carrying over from the earlier
                // prescription.
                rxRefillItem.RefillQuantity = 0;

                rvm = new RelVisitMedicationFactory(objectContext).FindObject(relPatientMedication.RelVisitMedicationUid);

                // Service site and supervising provider come from the originating visit only when
                // the item has none and the visit holds a non-empty value.
                if (rxRefillItem.ServiceSiteUid == Guid.Empty && rvm != null && rvm.Visit.ServiceSiteUid != Guid.Empty)
                {
                    rxRefillItem.ServiceSiteUid = rvm.Visit.ServiceSiteUid;
                }

                if (rxRefillItem.SupervisingProviderUid == Guid.Empty && rvm != null && rvm.Visit.SupervisingProviderUid != Guid.Empty)
                {
                    rxRefillItem.SupervisingProviderUid = rvm.Visit.SupervisingProviderUid;
                }
            }

            if (rxRefillItem.PharmacyUid != Guid.Empty)
            {
                // Resolves the master pharmacy and clearinghouse from the list pharmacy record,
                // replacing any master pharmacy copied from the prescription above.
                GetPharmacyBasedIds(rxRefillItem.PharmacyUid, ref rxRefillItem.MasterPharmacyUid, ref rxRefillItem.PharmacyClearinghouseUid, objectContext);
            }

            // The service site falls back in order: the item's own value, the originating visit,
            // the patient record, then the provider's default site.
            if (rxRefillItem.ServiceSiteUid == Guid.Empty && patientUid != Guid.Empty)
            {
                Patient patient = new PatientFactory(objectContext).FindObject(patientUid);
                if (patient != null)
                {
                    rxRefillItem.ServiceSiteUid = patient.ServiceSiteUid;
                }
            }

            if (rxRefillItem.ServiceSiteUid == Guid.Empty && provider != null && provider.DefaultServiceSiteUid != Guid.Empty)
            {
                rxRefillItem.ServiceSiteUid = provider.DefaultServiceSiteUid;
            }

            // Copies the resolved supervising provider into the request fields, with a fixed
            // request type and the manual comment as the request note.
            rxRefillItem.RequestSupervisingProviderUid = rxRefillItem.SupervisingProviderUid;
            rxRefillItem.PharmacyRequestType = "ZZZ";
            rxRefillItem.PharmacyRequestNote = rxRefillItem.ManualRequestComment;
        }

        /// <summary>
        /// Gets the pharmacy based ids.
        /// </summary>
        /// <remarks>
        /// Since we can favorite MasterPharmacies and Pharmacies we need to map things correctly in the UI so we know 
        /// where the medication info came from (MasterPharmacy or Pharmacy).
        /// </remarks>
        /// <param name="pharmacyId">The pharmacy id.</param>
        /// <param name="masterPharmacyId">The master pharmacy id.</param>
        /// <param name="pharmacyClearinghouseId">The pharmacy clearinghouse id.</param>
        /// <param name="oc">The object context.</param>
        public void GetPharmacyBasedIds(Guid pharmacyId, ref Guid masterPharmacyId, ref Guid pharmacyClearinghouseId, ObjectContext oc)
        {
            // When the pharmacy is not found, both ref values become Guid.Empty; the clearinghouse
            // is also empty when the list pharmacy has no master pharmacy.
            ListPharmacy lp = new ListPharmacyFactory(oc).FindObject(pharmacyId);
            masterPharmacyId = lp != null ? lp.MasterPharmacyUid : Guid.Empty;
            pharmacyClearinghouseId = lp?.MasterPharmacy?.PharmacyClearinghouseUid ?? Guid.Empty;
        }

        /// <summary>
        /// Gets the rx refill warnings for manual entry.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="rxRefillItem">A rx refill item.<</param>
        /// <param name="patientUid">The patient uid.<</param>
        /// <param name="messageCreatedDateTime"></param>
        private void SetRxRefillWarningsManual(ObjectContext objectContext, MessageRxRefillData.RxRefillItem rxRefillItem, Guid patientUid, DateTime messageCreatedDateTime)
        {
            // Each call starts from a fresh list with CanAccept true. Only a missing patient or a
            // supervising provider that cannot be found sets CanAccept to false; every other
            // warning leaves acceptance allowed.
            rxRefillItem.Warnings = new List<string>();
            rxRefillItem.CanAccept = true;

            // With no patient, no other check runs, so this is the only warning returned.
            if (patientUid == Guid.Empty)
            {
                ResetRxRefill(rxRefillItem);

                rxRefillItem.Warnings.Add("Patient not selected.");
                rxRefillItem.CanAccept = false;
                return;
            }

            Patient patient = new PatientFactory(objectContext).FindObject(patientUid);

            // A patient that cannot be found adds no warning here.
            if (patient != null && patient.Inactive)
            {
                rxRefillItem.Warnings.Add("Patient is inactive");
            }

            RelPatientMedication relPatientMedication = null;

            if (rxRefillItem.RelPatientMedicationUid != Guid.Empty)
            {
                relPatientMedication = new RelPatientMedicationFactory(objectContext).FindObject(rxRefillItem.RelPatientMedicationUid);

                // The medication variable keeps the record even on a mismatch, which is why the
                // history checks further down repeat these same conditions.
                if (relPatientMedication == null || relPatientMedication.PatientUid != patientUid || relPatientMedication.MedicationSIGUid == Guid.Empty)
                {
                    ResetRxRefill(rxRefillItem);

                    rxRefillItem.Warnings.Add("Unable to match refill request with medication history for the patient.");
                }
            }
            else
            {
                rxRefillItem.Warnings.Add("Requested medication is not linked to the patient's medication history.");
            }

            if (rxRefillItem.PharmacyUid == Guid.Empty)
            {
                rxRefillItem.Warnings.Add("Pharmacy not available.");
            }

            // A missing provider resets the item and warns but still leaves CanAccept true.
            if (rxRefillItem.ProviderUid == Guid.Empty)
            {
                ResetRxRefill(rxRefillItem);

                rxRefillItem.Warnings.Add("Provider not available.");
            }
            else
            {
                Provider provider = new ProviderFactory(objectContext).FindObject(rxRefillItem.ProviderUid);

                // The provider, its person or the linked user being inactive, or the user link
                // missing, gives the same warning, except on deny responses.
                if (provider == null || provider.Inactive || provider.Person.Inactive || provider.Person.UserPRMPerson == null || provider.Person.UserPRMPerson.Inactive)
                {
                    if (rxRefillItem.AcceptRefillRequest != (int)MessageRxRefillData.AcceptRefillRequest.Deny) //We don't need to display this warning on deny messages.
                    {
                        rxRefillItem.Warnings.Add("Provider is inactive.");
                    }
                }
            }

            // The supervisor is checked only when one is set; one that cannot be found blocks
            // acceptance.
            if (rxRefillItem.SupervisingProviderUid != Guid.Empty)
            {
                Provider supervisingProvider = new ProviderFactory(objectContext).FindObject(rxRefillItem.SupervisingProviderUid);

                if (supervisingProvider == null)
                {
                    ResetRxRefill(rxRefillItem);

                    rxRefillItem.Warnings.Add("Supervisor not available.");
                    rxRefillItem.CanAccept = false;
                }
            }

            if (relPatientMedication != null && relPatientMedication.PatientUid == patientUid && relPatientMedication.MedicationSIGUid != Guid.Empty) //No point checking this stuff if we don't know what the original prescription was.  We error on this already.
            {
                // A discontinue reason other than Refilled produces a warning with the reason
                // name, plus the medication notes in parentheses when there are any.
                if (relPatientMedication.MedicationSIG.DiscontinueReasonUid != Guid.Empty &&
                    relPatientMedication.MedicationSIG.DiscontinueReasonUid != SystemGuid.DiscontinueReason_Refilled)
                {
                    rxRefillItem.Warnings.Add($@"Requested medication being refilled was Discontinued.  Reason: {relPatientMedication.MedicationSIG.DiscontinueReason.Name} {(!string.IsNullOrEmpty(relPatientMedication.Notes) ? "(" + relPatientMedication.Notes + ")" : "")}");
                }

                // Filled by CheckForLaterDiscontinue through its ref parameter and added only when
                // non-empty; the check runs only when the prescription has an NDC.
                string laterDiscontinueWarning = string.Empty;

                string ndc = relPatientMedication.MedicationSIG.NDC;

                if (!string.IsNullOrEmpty(ndc))
                {
                    IEntityObjectList<ViewFindNDC> viewFindNdcList = _prescribeService.GetViewFindNDC(objectContext, ndc);
                    _prescribeService.CheckForLaterDiscontinue(relPatientMedication.RelPatientMedicationUid, relPatientMedication, viewFindNdcList, ref laterDiscontinueWarning);

                    if (!string.IsNullOrEmpty(laterDiscontinueWarning))
                    {
                        rxRefillItem.Warnings.Add(laterDiscontinueWarning);
                    }
                }

                if (relPatientMedication.MedicationSIG.FDB_MEDID > 0)
                {
                    // Uses the first dispensable row for the medid; a status code other than "0"
                    // or any obsolete date marks it obsolete, and no matching row gives no
                    // warning.
                    FDB_Dispensable dispensable = new FDB_DispensableFactory(objectContext).FindFirst("medid = {0}", relPatientMedication.MedicationSIG.FDB_MEDID);

                    if (dispensable != null)
                    {
                        if (dispensable.statuscode != "0" || !string.IsNullOrEmpty(dispensable.obsoletedate))
                        {
                            rxRefillItem.Warnings.Add("Requested medication being refilled is obsolete.");
                        }
                    }
                }

                // A non-empty id that resolves to a record gives the drug class conflict warning,
                // with that record's full SIG text appended when it has one.
                Guid relPatientMedicationUid = _prescribeService.AutomapMedicationNDCConflict(relPatientMedication, ndc);

                if (relPatientMedicationUid != Guid.Empty)
                {
                    RelPatientMedication conflictRelPatientMedication = new RelPatientMedicationFactory(objectContext).FindObject(relPatientMedicationUid);

                    if (conflictRelPatientMedication != null)
                    {
                        rxRefillItem.Warnings.Add($@"A prescription within the same drug class was prescribed after the date of the requested medication being refilled.  {(conflictRelPatientMedication.MedicationSIGUid != Guid.Empty && !string.IsNullOrEmpty(conflictRelPatientMedication.MedicationSIG.FullTextSIG) ? "(" + conflictRelPatientMedication.MedicationSIG.FullTextSIG + ")" : "")}");
                    }
                }
                // Duplicate script and financial center warnings are only added when the
                // medication history record matched.
                rxRefillItem.Warnings.AddRange(_prescribeService.ValidateDuplicateScript(objectContext, rxRefillItem, patientUid));
                rxRefillItem.Warnings.AddRange(_prescribeService.ValidateFinancialCenter(objectContext, rxRefillItem.ServiceSiteUid, rxRefillItem.ProviderUid));
            }
        }
        
        /// <summary>
        /// Clears the addendum flag before deleting the item from its visit, then clears the
        /// workflow status and queued time on the record.
        /// </summary>
        public void RemoveRxWorkflow(RelVisitMedication rvm, string loginName, Guid loginUid)
        {
            rvm.IsAddendum = false;
            rvm.Visit.VisitItemDelete(rvm, loginName, loginUid, true);
            rvm.RxWorkflowStatusUid = Guid.Empty;
            rvm.RxWorkflowQueuedDateTimeNull = null;
        }
        
        /// <summary>
        /// Empty or null input returns an empty list with an empty mapping.
        /// </summary>
        public List<RelVisitMedication> GetRxWorkflowVisitMedications(ObjectContext objectContext, List<Guid> relVisitMedicationIds, string clientId, Guid loginUid, string loginName, ConsentParameters consentParameters, PRMServerContext serverContext, out List<(Guid oldRvmId, Guid newRvmId)> rvmIdMapping)
        {
            var results = new List<RelVisitMedication>();
            rvmIdMapping = new List<(Guid oldRvmId, Guid newRvmId)>();

            if (relVisitMedicationIds == null || relVisitMedicationIds.Count == 0)
            {
                return results;
            }

            // The spans load the SIG, its detail, its category and the visit together with each
            // record.
            FetchSpecification<RelVisitMedication> fs = new FetchSpecification<RelVisitMedication>(objectContext)
            {
                Spans = new string[] { "MedicationSIG", "MedicationSIG.SIGDetail", "MedicationSIG.MedicationCategory", "Visit" }
            };

            DynamicQualifier qualifier = new DynamicQualifier();
            qualifier.AppendInCondition("RelVisitMedicationUid", relVisitMedicationIds);
            // Deleted records are excluded, which affects the count check below.
            qualifier.AppendCondition("IsDelete", false);
            fs.Qualifier = qualifier.Qualifer;

            IEntityObjectList<RelVisitMedication> rvmList = fs.GetObjects(false);
            // Clears the loaded marks for the spanned entity types once the fetch has finished.
            objectContext.UnMarkAsLoaded(typeof(MedicationSIG));
            objectContext.UnMarkAsLoaded(typeof(SIGDetail));
            objectContext.UnMarkAsLoaded(typeof(ListMedicationCategory));
            objectContext.UnMarkAsLoaded(typeof(Visit));

            // All ids must resolve, or nothing is processed. For example, three ids with one
            // deleted return two rows, so the result and the mapping stay empty. A repeated id in
            // the input also fails, since the query returns each matching record only once.
            if (rvmList == null || rvmList.Count != relVisitMedicationIds.Count)
            {
                return results;
            }

            foreach (RelVisitMedication rvm in rvmList)
            {
                // Null when the record has no workflow XML or no stored prescription payload.
                var visitPrescriptionDto = GetVisitPrescriptionFromRxWorkflowXml(rvm);

                // Without a payload the workflow state is cleared and the SIG text is taken from
                // the stored SIG; the id maps to itself.
                if (visitPrescriptionDto == null)
                {
                    rvm.RxWorkflowStatusUid = Guid.Empty;
                    rvm.RxWorkflowQueuedDateTimeNull = null;
                    rvm.RxWorkflowXML.SigText = rvm.MedicationSIG.FullTextSIG;
                    rvmIdMapping.Add((rvm.RelVisitMedicationUid, rvm.RelVisitMedicationUid));
                    results.Add(rvm);
                }
                else if (ShouldNewRelVisitMedicationBeAdded(rvm, visitPrescriptionDto))
                {
                    // A fresh id is assigned to the payload before adding it as a new
                    // prescription.
                    visitPrescriptionDto.RelVisitMedicationId = Guid.NewGuid();

                    CommandResult<RelVisitMedication> addPrescriptionCommandResult = _visitRxService.AddPrescription(rvm.Context, loginUid, consentParameters, serverContext, clientId, new NorsaviaDirectClientUtil(), rvm.Visit, visitPrescriptionDto);

                    // A failed add throws with the original id and error text; records handled
                    // earlier in the loop have already been changed in the context.
                    if (!addPrescriptionCommandResult.IsSuccess)
                    {
                        throw new Exception("Not able to add queued prescription for Id '" + rvm.RelVisitMedicationUid + "'.  " + addPrescriptionCommandResult.GetErrorDescription() + "; ");
                    }

                    // The new record is reloaded by id, given its SIG text and added to the visit
                    // as an addendum. The old record is then retired and linked to the new one,
                    // and the mapping pairs the old id with the new id.
                    RelVisitMedication newRvm = new RelVisitMedicationFactory(rvm.Context).FindObject(addPrescriptionCommandResult.Result.RelVisitMedicationUid);
                    newRvm.RxWorkflowXML.SigText = _prescribeService.CalculateSigText(visitPrescriptionDto, ePrescribeType.NewRx);
                    newRvm.Visit.VisitItemAddAsAddendum(newRvm, loginName, loginUid);
                    RemoveRxWorkflow(rvm, loginName, loginUid);
                    rvm.RxWorkflowXML.ChangedToRelVisitMedicationUid = newRvm.RelVisitMedicationUid;
                    rvmIdMapping.Add((rvm.RelVisitMedicationUid, newRvm.RelVisitMedicationUid));
                    results.Add(newRvm);
                }
                else if (ShouldExistingRelVisitMedicationBeUpdated(rvm, visitPrescriptionDto))
                {
                    // Updates the existing record from the payload and clears its workflow state;
                    // the id maps to itself.
                    UpdateExistingRelVisitMedication(rvm, visitPrescriptionDto);
                    rvm.RxWorkflowStatusUid = Guid.Empty;
                    rvm.RxWorkflowQueuedDateTimeNull = null;
                    rvm.RxWorkflowXML.SigText = _prescribeService.CalculateSigText(visitPrescriptionDto, ePrescribeType.NewRx);
                    rvmIdMapping.Add((rvm.RelVisitMedicationUid, rvm.RelVisitMedicationUid));
                    results.Add(rvm);
                }
                else
                {
                    // Neither an add nor an update is needed, so only the workflow state is
                    // cleared and the SIG text is recalculated from the payload.
                    rvm.RxWorkflowStatusUid = Guid.Empty;
                    rvm.RxWorkflowQueuedDateTimeNull = null;
                    rvm.RxWorkflowXML.SigText = _prescribeService.CalculateSigText(visitPrescriptionDto, ePrescribeType.NewRx);
                    rvmIdMapping.Add((rvm.RelVisitMedicationUid, rvm.RelVisitMedicationUid));
                    results.Add(rvm);
                }
            }

            return results;
        }

        /// <summary>
        /// Returns null instead of attempting deserialization when the record, its workflow XML or
        /// the payload string is missing or empty.
        /// </summary>
        private AppService.Core.Models.Medication.SigwriterResultsDto GetVisitPrescriptionFromRxWorkflowXml(RelVisitMedication relVisitMedication)
        {
            AppService.Core.Models.Medication.SigwriterResultsDto visitPrescriptionDto = null;

            if (relVisitMedication?.RxWorkflowXML != null && !string.IsNullOrEmpty(relVisitMedication.RxWorkflowXML.VisitPrescription))
            {
                visitPrescriptionDto = _prescribeService.DeserializeVisitPrescriptionDto(relVisitMedication.RxWorkflowXML.VisitPrescription);
            }

            return visitPrescriptionDto;
        }
    }
}
