/*
 * Builds, displays and saves the visit-level prescription records: a RelVisitMedication paired
 * with its MedicationSIG. To start a refill or change, the source SIG is cloned into a throwaway
 * child context, and the sigwriter result DTO that the editor needs is returned. Saving runs in a
 * fixed order: AddPrescription or ChangePrescription creates the entities, then EditPrescription
 * checks the prescriber, assigns the drug and fills the SIG. AddVisitMedication then records
 * formulary, prior-auth and specialty state and links the visit procedure, and PerformRepeatSig
 * may finally chain extra copies of the SIG. The class keeps no mutable state; every entity comes
 * in through parameters, and only the readonly collaborators are shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AppService.Core.Models.FNC.Rx;
using AppService.Core.Models.Lists;
using AppService.Core.Models.Medication;
using AppService.Core.Models.Patients;
using AppService.Core.Models.Surescripts;
using AppService.Core.Models.Surescripts.PMBC;
using AppService.Core.Models.Surescripts.RFS;
using AppService.Core.Repositories.Medication;
using AppService.Frameworks.Validation;
using cyviRix.Framework;
using cyviRix.Framework.Context;
using cyviRix.Framework.NeoWrapper;
using cyviRix.FrameworkBO.FNC;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.FrameworkBO.Util;
using cyviRix.FrameworkBO.Util.BusinessObject;
using cyviRix.FrameworkBO.Util.RxFDB;
using cyviRix.FrameworkBO.Util.Surescripts.RFS;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Rx
{
    public class VisitRxService : IVisitRxService
    {
        /// <summary>
        /// Set once in the constructor and never reassigned; every method below works only through
        /// these collaborators and its own arguments.
        /// </summary>
        private readonly IDelegateSecurityService _delegateSecurityService;
        private readonly IDrugCommonUtility _drugCommonUtility;
        private readonly IPatientHistoryUtil _patientHistoryUtil;
        private readonly IPrescribeService _prescribeService;
        private readonly IRxDrugService _rxDrugService;
        private readonly ISigwriterService _sigwriterService;
        private readonly IVisitUtil _visitUtil;

        /// <summary>
        /// Builds the default collaborators. The same delegate security service is handed to
        /// SigwriterService and kept here for the prescriber-rights checks.
        /// </summary>
        public VisitRxService(IDelegateSecurityService delegateSecurityService)
            : this(delegateSecurityService,
                   new DrugCommonUtility(),
                   new PatientHistoryUtil(),
                   new PrescribeService(),
                   new RxDrugService(null),
                   new SigwriterService(delegateSecurityService),
                   new VisitUtil())
        {
        }

        /// <summary>
        /// Stores each collaborator as given, with no null checks, so a missing one only surfaces
        /// when a method first calls through it.
        /// </summary>
        public VisitRxService(IDelegateSecurityService delegateSecurityService, IDrugCommonUtility drugCommonUtility,
            IPatientHistoryUtil patientHistoryUtil, IPrescribeService prescribeService, IRxDrugService rxDrugService,
            ISigwriterService sigwriterService, IVisitUtil visitUtil)
        {
            _delegateSecurityService = delegateSecurityService;
            _drugCommonUtility = drugCommonUtility;
            _patientHistoryUtil = patientHistoryUtil;
            _prescribeService = prescribeService;
            _rxDrugService = rxDrugService;
            _sigwriterService = sigwriterService;
            _visitUtil = visitUtil;
        }

        /// <summary>
        /// Records the patient medication's discontinue reason, link uid, overall stop date, name
        /// and RMID into PreviousData of the visit medication. Both MedicationSIG on the patient
        /// medication and PreviousData on the visit medication must be non-null, because each line
        /// dereferences them.
        /// </summary>
        private void CreateRestoreRefilledMedicationData(RelPatientMedication relPatientMedication, RelVisitMedication relVisitMedication)
        {
            relVisitMedication.PreviousData.DiscontinueReasonUid = relPatientMedication.MedicationSIG.DiscontinueReasonUid;
            relVisitMedication.PreviousData.RelPatientMedicationUid = relPatientMedication.RelPatientMedicationUid;
            relVisitMedication.PreviousData.StopDate = relPatientMedication.MedicationSIG.OverallStopDate;
            relVisitMedication.PreviousData.Name = relPatientMedication.MedicationSIG.Name;
            relVisitMedication.PreviousData.RMID = relPatientMedication.MedicationSIG.FDB_RMIDNull;
        }

        /// <summary>
        /// The notes flags are set before the null check, so they are enabled even when no patient
        /// medication is supplied. EditPrescription sets the same two flags back to false when the
        /// prescription is saved.
        /// </summary>
        public void FinishRefill(RelPatientMedication relPatientMedication, RelVisitMedication relVisitMedication)
        {
            relVisitMedication.IsNotesMoveEnabled = true;
            relVisitMedication.IsNotesFreeEnabled = true;

            // With no patient medication there is nothing to record, so IsRefill stays as it was
            // and PreviousData is left untouched.
            if (relPatientMedication == null)
            {
                return;
            }

            relVisitMedication.MedicationSIG.IsRefill = true;
            CreateRestoreRefilledMedicationData(relPatientMedication, relVisitMedication);
        }

        /// <summary>
        /// Same recording as FinishRefill, but it neither marks the SIG as a refill nor touches the
        /// notes flags. A null patient medication makes it a no-op.
        /// </summary>
        public void FinishChange(RelPatientMedication relPatientMedication, RelVisitMedication relVisitMedication)
        {
            if (relPatientMedication == null)
            {
                return;
            }

            CreateRestoreRefilledMedicationData(relPatientMedication, relVisitMedication);
        }

        /// <summary>
        /// Returns an empty string when the SIG has no pharmacy or the pharmacy has no address.
        /// Otherwise it returns a header line followed by each non-empty part. For example,
        /// Address1 "A1", no Address2, City "C", State "S" and Zip "Z" give "Pharmacy
        /// Address:\nA1\nC, S Z\n".
        /// </summary>
        public string GetPharmacyAddress(RelVisitMedication relVisitMedication)
        {
            StringBuilder address = new StringBuilder();
            MedicationSIG medicationSig = relVisitMedication.MedicationSIG;
            if (medicationSig.Pharmacy != null && medicationSig.Pharmacy.Address != null)
            {
                address.Append("Pharmacy Address:\n");
                if (!string.IsNullOrEmpty(medicationSig.Pharmacy.Address.Address1))
                {
                    address.Append(medicationSig.Pharmacy.Address.Address1 + "\n");
                }

                if (!string.IsNullOrEmpty(medicationSig.Pharmacy.Address.Address2))
                {
                    address.Append(medicationSig.Pharmacy.Address.Address2 + "\n");
                }

                // This guard tests for null while the inner tests use IsNullOrEmpty. If City is ""
                // and State and Zip are null, the block is still entered and a bare "\n" line is
                // appended.
                if (medicationSig.Pharmacy.Address.City != null || medicationSig.Pharmacy.Address.State != null ||
                    medicationSig.Pharmacy.Address.Zip != null)
                {
                    if (!string.IsNullOrEmpty(medicationSig.Pharmacy.Address.City))
                    {
                        address.Append(medicationSig.Pharmacy.Address.City + ", ");
                    }

                    if (!string.IsNullOrEmpty(medicationSig.Pharmacy.Address.State))
                    {
                        address.Append(medicationSig.Pharmacy.Address.State + " ");
                    }

                    if (!string.IsNullOrEmpty(medicationSig.Pharmacy.Address.Zip))
                    {
                        address.Append(medicationSig.Pharmacy.Address.Zip);
                    }

                    address.Append("\n");
                }
            }

            return address.ToString();
        }

        /// <summary>
        /// The sort key is a property path through MedicationSIG, so the visit's medications come
        /// back ordered alphabetically by their full SIG text.
        /// </summary>
        public IEntityObjectList<RelVisitMedication> GetRelVisitMedications(Visit visit)
        {
            IEntityObjectList<RelVisitMedication> relVisitMedications =
                visit.RelVisitMedicationVisit.GetSortedList("MedicationSIG.FullTextSIG", SortDirection.Ascending);
            return relVisitMedications;
        }

        /// <summary>
        /// Chains up to two extra copies of a single-detail SIG, each starting the day after the
        /// previous one stops. Returns an empty, valid result without doing anything when there is
        /// no visit medication, the drug was administered or given as a sample, or the count is 0.
        /// A negative count passes this first guard and is rejected by the range check below.
        /// </summary>
        public ValidationResults PerformRepeatSig(int repeatSigCnt, MedicationSIG medicationSig, RelVisitMedication relVisitMedication)
        {
            if (relVisitMedication == null || medicationSig.IsAdministered || medicationSig.IsSampleGiven || repeatSigCnt == 0)
            {
                return new ValidationResults();
            }

            var validationResults = new List<ValidationResult>();
            // An out-of-range count does not return at once. It is collected together with any
            // later messages, so the caller sees every problem in one result.
            if (repeatSigCnt < 0 || repeatSigCnt > 2)
            {
                validationResults.Add(new ValidationResult("The SIG can only be repeated once or twice"));
            }

            // Returns immediately here because everything after this reads FirstSIGDetail and its
            // duration and dates, which only make sense with exactly one detail.
            if (medicationSig.AllSIGDetail.Count != 1)
            {
                validationResults.Add(new ValidationResult("In order to Repeat SIG, there must be only one SIGDetail"));
                return new ValidationResults(validationResults);
            }

            SIGDetail sigDetail = medicationSig.FirstSIGDetail;
            short? duration = sigDetail.DurationNull;
            // The stop date is cast before the checks below; a stop date of DateTime.MinValue is
            // treated as missing.
            DateTime originalStopDate = (DateTime)sigDetail.ItemStopDate;
            if (!duration.HasValue || duration.Value < 1)
            {
                validationResults.Add(new ValidationResult("In order to Repeat SIG, Days is required"));
            }

            if (originalStopDate == DateTime.MinValue)
            {
                validationResults.Add(new ValidationResult("In order to Repeat SIG, the Stop Date is required"));
            }

            // validate complete
            if (validationResults.Count > 0)
            {
                // Nothing is cloned unless every rule passed: a count of 1 or 2, one detail, a
                // duration of at least 1 day and a stop date.
                return new ValidationResults(validationResults);
            }

            // do the chaining
            Guid origCreatedByUid = medicationSig.CreatedBy;
            // Carried from one iteration to the next so the copies form a chain. If the original
            // detail stops on day 10, copy 1 starts on day 11 and stops where CalculateSigEndDate
            // puts it; copy 2 then starts the day after that.
            DateTime stopForCurSig = originalStopDate;
            int daysForCurSig = (int)duration.Value;
            // A SIG without a refill quantity passes 0 to the end-date calculation; the duration
            // in days is passed alongside it.
            int qtyForCurSig = (int)medicationSig.RefillQuantityNull.GetValueOrDefault();
            for (int i = 1; i <= repeatSigCnt; i++)
            {
                // Each copy is created in the source SIG's own context, so it is saved or
                // discarded together with the original.
                MedicationSIGFactory factory = new MedicationSIGFactory(medicationSig.Context);
                var clonedSig = factory.CreateObject();
                // Details are cloned too, so the copy has its own FirstSIGDetail to re-date;
                // CreatedBy is then set back to the original creator.
                _sigwriterService.CloneMedicationSigObject(medicationSig, clonedSig, cloneSigDetails: true);
                clonedSig.CreatedBy = origCreatedByUid;
                // chain current sig
                var curSigDetail = clonedSig.FirstSIGDetail;
                // The copy starts one day after the previous stop, and its computed stop becomes
                // the starting point for the next copy.
                curSigDetail.ItemStartDate = (NeoDate)stopForCurSig.AddDays(1.0);
                curSigDetail.ItemStopDate = (NeoDate)_sigwriterService.CalculateSigEndDate((DateTime)curSigDetail.ItemStartDate, qtyForCurSig, daysForCurSig);
                stopForCurSig = (DateTime)curSigDetail.ItemStopDate;
                // set overall dates
                _sigwriterService.SetOverallStartStopDates(clonedSig);
                // associate with the visit                
                RelVisitMedication rvm = relVisitMedication.Clone() as RelVisitMedication;
                if (rvm == null)
                {
                    break;
                }

                // Gives the clone its own uid and points it at the cloned SIG, so the original
                // visit medication keeps its own SIG.
                rvm.RelVisitMedicationUid = Guid.NewGuid();
                rvm.MedicationSIGUid = clonedSig.MedicationSIGUid;
            }

            // The list is empty by this point, because any error returned earlier, so the result
            // reports success.
            return new ValidationResults(validationResults);
        }

        /// <summary>
        /// Converts each visit medication, in the list's order, with the same base URL and
        /// read-only flag.
        /// </summary>
        public List<VisitMedicationItem> ProcessRelVisitMedications(string infoButtonBaseUrl, bool readOnly, IEntityObjectList<RelVisitMedication> list)
        {
            return list.Select(rvm => ProcessRelVisitMedication(infoButtonBaseUrl, readOnly, rvm)).ToList();
        }

        /// <summary>
        /// Builds the display row for one visit medication and works out which actions the UI may
        /// offer.
        /// </summary>
        public VisitMedicationItem ProcessRelVisitMedication(string infoButtonBaseUrl, bool readOnly, RelVisitMedication relVisitMedication)
        {
            string description = _drugCommonUtility.GetPrescriptionSigText(relVisitMedication, false);
            // Any linked patient medication counts as a revision, and revised rows cannot be
            // edited or deleted.
            bool isRevised = relVisitMedication.RelPatientMedicationRelVisitMedication != null &&
                             relVisitMedication.RelPatientMedicationRelVisitMedication.Count > 0;
            short refillQty = relVisitMedication.MedicationSIG.RefillQuantity;
            // A first detail with no duration is listed with a Days value of 0.
            short medicationDays = relVisitMedication.MedicationSIG.FirstSIGDetail.DurationNull.GetValueOrDefault();
            // Editing needs all five conditions: not read-only, not revised, not ready to
            // prescribe, not flagged for delete, and no workflow status set. A row already in the
            // Rx workflow, for instance, has a non-empty RxWorkflowStatusUid and so offers neither
            // edit nor delete.
            bool canEdit = !readOnly && !isRevised && !relVisitMedication.ReadyToPrescribe &&
                           !relVisitMedication.IsDelete &&
                           relVisitMedication.RxWorkflowStatusUid.Equals(Guid.Empty);

            bool canDelete = canEdit;
            // A row also shows as deleted when its SIG's status on the visit date is Deleted, even
            // if IsDelete is false.
            bool isDeleted = relVisitMedication.IsDelete ||
                             relVisitMedication.MedicationSIG.GetMedicationStatus((DateTime)relVisitMedication.Visit.VisitDate) == MedicationStatus.Deleted;
            // Administered and sample-given drugs have no pharmacy. canChangePharmacy starts equal
            // to this value, so for those rows it stays false.
            bool hasPharmacy = !relVisitMedication.MedicationSIG.IsAdministered && !relVisitMedication.MedicationSIG.IsSampleGiven;
            bool canChangePharmacy = hasPharmacy;
            VisitMedicationItem.PharmacyItem pharmacy = null;

            if (hasPharmacy)
            {
                pharmacy = new VisitMedicationItem.PharmacyItem
                {
                    Address = GetPharmacyAddress(relVisitMedication),
                    Name = relVisitMedication.MedicationSIG.PharmacyUid == Guid.Empty ? "" : relVisitMedication.MedicationSIG.Pharmacy.Name,
                    PharmacyUid = relVisitMedication.MedicationSIG.PharmacyUid
                };

                // The pharmacy can only be changed on an editable row, and only when
                // EPrescribeStatus with these flags returns false.
                canChangePharmacy = canEdit && !_prescribeService.EPrescribeStatus(relVisitMedication, false, true, false, false);
            }

            // Info-button data is looked up from the SIG using the caller's base URL.
            GroupedPatientMedicationList.InfoButtonData infoButtonData = _rxDrugService.GetInfoButtonData(infoButtonBaseUrl, relVisitMedication.MedicationSIG);

            var visitMedicationItem = new VisitMedicationItem
            {
                CanChangePharmacy = canChangePharmacy,
                CanDelete = canDelete,
                CanEdit = canEdit,
                Description = description,
                HasPharmacy = hasPharmacy,
                InfoButtonData = infoButtonData,
                IsDeleted = isDeleted,
                Pharmacy = pharmacy,
                RelVisitMedication = relVisitMedication,
                RefillQuantity = refillQty,
                MedicationDays = medicationDays,
            };
            return visitMedicationItem;
        }

        /// <summary>
        /// Runs two queries. The first finds the workflow queue rows for the patient; the second
        /// loads the visit medications whose uids appear in those rows, using one OR group of uid
        /// conditions.
        /// </summary>
        public List<VisitMedicationItem> GetQueuedMedications(ObjectContext objectContext, Guid patientId, bool reducedDetail = false)
        {
            var visitMedicationItems = new List<VisitMedicationItem>();

            var fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ViewRxWorkflowQueue)));
            fetchSpec.Qualifier = Qualifier.Format("PatientUid = {0}", new object[] { patientId });
            var viewRxWorkflowQueues = objectContext.GetObjects<ViewRxWorkflowQueue>(fetchSpec);

            var dq = new DynamicQualifier();
            dq.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
            // With no queue rows the OR group is never closed and the second query is skipped, so
            // an empty list is returned.
            if (viewRxWorkflowQueues.Count > 0)
            {
                foreach (ViewRxWorkflowQueue viewRxWorkflowQueue in viewRxWorkflowQueues)
                {
                    dq.AppendCondition("RelVisitMedicationUid", viewRxWorkflowQueue.RelVisitMedicationUid);

                }
                dq.EndGroupCondition();

                var relVisitMedicationFs =
                    new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(RelVisitMedication)))
                    {
                        Qualifier = dq.Qualifer
                    };
                var relVisitMedications = objectContext.GetObjects<RelVisitMedication>(relVisitMedicationFs);
                // Queued rows are built with the fixed flags of
                // ProcessRelVisitMedicationFromQueued rather than the per-row rules of
                // ProcessRelVisitMedication.
                visitMedicationItems = ProcessRelVisitMedicationsFromQueued(relVisitMedications, reducedDetail);
            }

            return visitMedicationItems;
        }

        private List<VisitMedicationItem> ProcessRelVisitMedicationsFromQueued(IEnumerable<RelVisitMedication> list, bool reducedDetail)
        {
            return list.Select(relVisitMedication => ProcessRelVisitMedicationFromQueued(relVisitMedication, reducedDetail)).ToList();
        }

        /// <summary>
        /// Queued rows can only be deleted: edit and pharmacy change are off, IsDeleted is false
        /// and there is no info-button data. RefillQuantity and MedicationDays are left at their
        /// defaults. reducedDetail is passed on to the SIG text builder.
        /// </summary>
        private VisitMedicationItem ProcessRelVisitMedicationFromQueued(RelVisitMedication relVisitMedication, bool reducedDetail)
        {
            string description = _drugCommonUtility.GetPrescriptionSigText(relVisitMedication, reducedDetail);
            
            bool hasPharmacy = !relVisitMedication.MedicationSIG.IsAdministered && !relVisitMedication.MedicationSIG.IsSampleGiven;
            VisitMedicationItem.PharmacyItem pharmacy = null;

            // The pharmacy section uses the same rules as ProcessRelVisitMedication: none for
            // administered or sample-given drugs, and an empty name when no pharmacy uid is set.
            if (hasPharmacy)
            {
                pharmacy = new VisitMedicationItem.PharmacyItem
                {
                    Address = GetPharmacyAddress(relVisitMedication),
                    Name = relVisitMedication.MedicationSIG.PharmacyUid == Guid.Empty ? "" : relVisitMedication.MedicationSIG.Pharmacy.Name,
                    PharmacyUid = relVisitMedication.MedicationSIG.PharmacyUid
                };
            }

            var visitMedicationItem = new VisitMedicationItem
            {
                CanChangePharmacy = false,
                CanDelete = true,
                CanEdit = false,
                Description = description,
                HasPharmacy = hasPharmacy,
                InfoButtonData = null,
                IsDeleted = false,
                Pharmacy = pharmacy,
                RelVisitMedication = relVisitMedication
            };
            return visitMedicationItem;
        }

        /// <summary>
        /// Starts a refill from a patient medication, using its patient, its context and its SIG.
        /// Because no patient medication is passed on, PreviousMedicationSigUid ends up as that
        /// SIG's uid.
        /// </summary>
        public SigwriterResultsDto StartRefill(ConsentParameters consentParams, SigWriterType sigType, Guid currentUserId, RelPatientMedication relPatientMedication, Visit visit = null)
        {
            var results = StartRefillInternal(consentParams, sigType, currentUserId, relPatientMedication.PatientUid, relPatientMedication.Context, relPatientMedication.MedicationSIG, visit);
            return results;
        }

        /// <summary>
        /// Starts a refill from a visit medication of an earlier visit. The patient is taken from
        /// that visit.
        /// </summary>
        public SigwriterResultsDto StartRefillFromPreviousVisit(ConsentParameters consentParams, SigWriterType sigType, Guid currentUserId, RelVisitMedication sourceVisitMedication, Visit visit)
        {
            var patientId = sourceVisitMedication.Visit.PatientUid;

            // Get the medication SIG from the previous visit, if necessary
            if (sourceVisitMedication.RelPatientMedicationRelVisitMedication != null &&
                sourceVisitMedication.RelPatientMedicationRelVisitMedication.Any())
            {
                // When the source is linked to patient medications, the first one is passed on, so
                // PreviousMedicationSigUid points at the patient medication's SIG instead of the
                // visit SIG.
                var relPatientMedication = sourceVisitMedication.RelPatientMedicationRelVisitMedication?.First();
                var results = StartRefillInternal(consentParams, sigType, currentUserId, patientId, sourceVisitMedication.Context, sourceVisitMedication.MedicationSIG, visit, relPatientMedication);
                return results;
            }

            var result = StartRefillInternal(consentParams, sigType, currentUserId, patientId, sourceVisitMedication.Context, sourceVisitMedication.MedicationSIG, visit);
            return result;
        }

        /// <summary>
        /// Builds the sigwriter DTO for a refill. It clones the source SIG into new objects in a
        /// child context, and only the DTO is returned once the context is disposed at the end of
        /// the using block. Returns null when no drug could be resolved, so callers must handle a
        /// null result.
        /// </summary>
        private SigwriterResultsDto StartRefillInternal(ConsentParameters consentParams, SigWriterType sigType, Guid currentUserId, Guid patientId, ObjectContext parentContext, MedicationSIG sourceSig, Visit visit = null, RelPatientMedication rpm = null)
        {
            // Create a child context so we don't RefreshObject the main-context medication sig (which is shared by the patient's medication list, among other things)
            using (var objectContext = ObjectContextFactory.CreateChildContext(parentContext, "VisitRxService.StartRefillInternal"))
            {
                var relVisitMed = objectContext.CreateObject<RelVisitMedication>();
                var medicationSig = objectContext.CreateObject<MedicationSIG>();
                relVisitMed.MedicationSIG = medicationSig;
                // The visit is linked by uid only. Without a visit, the new visit medication has
                // no visit, and the inactive diagnosis and problem cleanup below is skipped.
                if (visit != null)
                {
                    relVisitMed.VisitUid = visit.VisitUid;
                }
                _sigwriterService.CloneMedicationSigObject(sourceSig, medicationSig);

                // these are only used for retrieving the drug id and saving out (non-refill) code
                if (relVisitMed.Visit != null)
                {
                    relVisitMed.RemoveInactiveDx();
                    relVisitMed.RemoveInactivePatientProblem();
                }

                SigwriterResultsDto retSwResults = _sigwriterService.GetSigwriterResultsFromMedication(consentParams, sigType, relVisitMed);
                if (retSwResults.Drug == null)
                {
                    return null;
                }

                _sigwriterService.InitializeNewMedication(objectContext, currentUserId,
                    sigType, patientId, visit?.VisitUid, retSwResults);

                // Consent text defaults to "refill" only when consent can be set for this drug,
                // consent is required for this type, and how-discussed is still empty. When these
                // hold, the symptom is overwritten as well.
                if (_sigwriterService.CanSetConsent(sigType, retSwResults.Drug) &&
                    _sigwriterService.IsConsentRequired(sigType) &&
                    string.IsNullOrEmpty(retSwResults.MedicationConsentInfoHowDiscussed))
                {
                    retSwResults.MedicationConsentInfoHowDiscussed = "refill";
                    retSwResults.MedicationConsentInfoSymptom = "refill";
                }

                // Records which SIG is being refilled: the linked patient medication's SIG when
                // one was passed, otherwise the source SIG itself.
                if (rpm != null)
                {
                    retSwResults.PreviousMedicationSigUid = rpm.MedicationSIGUid;
                }
                else
                {
                    retSwResults.PreviousMedicationSigUid = sourceSig.MedicationSIGUid;
                }
                
                return retSwResults;
            }
        }

        /// <summary>
        /// Builds the sigwriter DTO for changing a patient medication, working in a child context
        /// like the refill path. visit must not be null, because its uid is read directly. Unlike
        /// the refill path, there is no null-drug check, so the DTO is returned in every case.
        /// </summary>
        public SigwriterResultsDto StartChange(ConsentParameters consentParams, SigWriterType sigType, Guid currentUserId, RelPatientMedication relPatientMedication, Visit visit)
        {
            // Create a child context so we don't RefreshObject the main-context medication sig (which is shared by the patient's medication list, among other things)
            using (var objectContext = ObjectContextFactory.CreateChildContext(relPatientMedication.Context, "VisitRxService.StartChange"))
            {
                var relVisitMed = objectContext.CreateObject<RelVisitMedication>();
                var medicationSig = objectContext.CreateObject<MedicationSIG>();
                relVisitMed.MedicationSIG = medicationSig;
                relVisitMed.VisitUid = visit.VisitUid;

                _sigwriterService.CloneMedicationSigObject(relPatientMedication.MedicationSIG, medicationSig);

                // these are only used for retrieving the drug id and saving out (non-refill) code
                SigwriterResultsDto retSwResults = _sigwriterService.GetSigwriterResultsFromMedication(consentParams, sigType, relVisitMed);

                // The quantity still left on the current SIG is passed to the change
                // initialisation; it stays 0 when the patient medication has no SIG.
                double remainingToChange = 0;
                if (relPatientMedication.MedicationSIG != null)
                {
                    remainingToChange = relPatientMedication.MedicationSIG.GetRemainingQuantity();
                }
                _sigwriterService.InitializeForChangeMedication(objectContext, currentUserId, sigType,
                    remainingToChange, visit.VisitUid, retSwResults);
                return retSwResults;
            }
        }
        
        /// <summary>
        /// Records submission state on a visit medication after its SIG has been filled: prior-auth
        /// and specialty statuses, formulary message ids and audits, the real-time approval,
        /// account eligibility and the patient's pharmacy list. On the non-desktop path it finishes
        /// with the visit's procedure and complexity updates.
        /// </summary>
        private void AddVisitMedication(Visit visit, RelVisitMedication relVisitMedication, UpdateVisitMedicationParams updateVisitMedicationParams)
        {
            Account account = visit.Account;
            Patient patient = visit.Patient;
            
            // Only an explicit true sets PendingTransmit; false or null resets the status to NULL.
            // EditPrescription passes null when the SIG type cannot send Surescripts flags.
            relVisitMedication.ePAStatus = updateVisitMedicationParams.SendPriorAuth.HasValue && updateVisitMedicationParams.SendPriorAuth.Value
                ? RelVisitMedication.ePAStatuss.PendingTransmit
                : RelVisitMedication.ePAStatuss.NULL;

            // Specialty transmission needs both the flag and a chosen pharmacy. Otherwise the
            // status and the specialty marker are cleared, so re-saving without either resets any
            // earlier request.
            if (updateVisitMedicationParams.SendIsSpecialty.HasValue && updateVisitMedicationParams.SendIsSpecialty.Value && relVisitMedication.MedicationSIG.PharmacyUid != Guid.Empty)
            {
                relVisitMedication.SpoStatus = RelVisitMedication.SpoStatuss.PendingTransmit;
                relVisitMedication.FormularyXML.IsSpecialtySureScripts = true;
            }
            else
            {
                relVisitMedication.SpoStatus = RelVisitMedication.SpoStatuss.NULL;
                relVisitMedication.FormularyXML.IsSpecialtySureScripts = false;
            }

            // The download time is only overwritten when one is supplied; otherwise any earlier
            // value is kept.
            if (updateVisitMedicationParams.SpecialtySureScriptsDownloadDateTime.HasValue)
            {
                relVisitMedication.FormularyXML.SpecialtySureScriptsDownloadDateTime = updateVisitMedicationParams.SpecialtySureScriptsDownloadDateTime.Value;
            }

            FormularyDetailsDto formularyResults = updateVisitMedicationParams.FormularyResults;
            // Without a PMBC response, ScriptSave falls to the else branch and is set to true.
            if (formularyResults?.ResponsePMBC != null)
            {
                //All CoveragePlans
                if (!string.IsNullOrEmpty(formularyResults.ResponsePMBC.ResponseID))
                {
                    relVisitMedication.FormularyXML.PMBCMessageID = formularyResults.ResponsePMBC.ResponseID;
                }

                bool dispenseAsWritten = relVisitMedication.MedicationSIG.DispenseAsWritten;
                AppService.Core.Models.Surescripts.PMBC.MedicationDto displayPbmMedication =
                    SurescriptsCommonRFS.GetDisplayMedication(formularyResults.ResponsePMBC,
                        formularyResults.ResponseRFS, dispenseAsWritten);
                AppService.Core.Models.Surescripts.RFS.MedicationDto displayMedication =
                    SurescriptsCommonRFS.GetDisplayMedication(formularyResults.ResponseRFS,
                        dispenseAsWritten);
                // The PMBC display medication's status wins; the RFS status is used only when the
                // PMBC one is missing.
                string formularyStatus = displayPbmMedication?.FormularyStatus ?? displayMedication?.FormularyStatus;
                // ScriptSave is true unless the status contains "On-Formulary". For example,
                // "On-Formulary" gives false, while a null status gives true.
                relVisitMedication.ScriptSave = formularyStatus == null || !formularyStatus.Contains("On-Formulary");
                
                AppService.Core.Models.Surescripts.PMBC.MetricDto pmMetric = formularyResults.ResponsePMBC.Metric;
                // The PMBC audit is flushed only when the response carries a metric. Its status,
                // prior-auth flag and coverage restrictions come from the RFS display medication,
                // with "|" in the restrictions written as "*".
                if (pmMetric != null)
                {
                    List<AppService.Core.Models.Surescripts.PMBC.MetricDto> metricList = new List<AppService.Core.Models.Surescripts.PMBC.MetricDto>();
                    metricList.Add(pmMetric);
                    string formularyStatusPM = displayMedication != null ? displayMedication.FormularyStatus : string.Empty;
                    bool requiresPmPA = displayMedication != null && displayMedication.RequiresPA.HasValue && (bool)displayMedication.RequiresPA;
                    string frmlyCvgRestrictionsPM = displayMedication != null && !string.IsNullOrEmpty(displayMedication.FormularyCoverageRestrictions) ?
                          displayMedication.FormularyCoverageRestrictions.Replace("|", "*") : string.Empty;
                    // The PMBC RequiresPA value decides whenever it is set; only when it is
                    // missing does a true RFS RequiresPA count. For example, PMBC false and RFS
                    // true give false.
                    bool isNonFormulary = displayPbmMedication != null && displayPbmMedication.RequiresPA.HasValue ? (bool)displayPbmMedication.RequiresPA :
                        displayMedication != null && displayMedication.RequiresPA.HasValue && (bool)displayMedication.RequiresPA;
                    string sentMedicationNotationsUid = null;
                    PatientMedicationBenefitCheck.FlushAudit(
                            updateVisitMedicationParams.PrmServerContext, updateVisitMedicationParams.CustomerNumber, metricList
                            , formularyStatusPM, requiresPmPA, frmlyCvgRestrictionsPM, isNonFormulary, sentMedicationNotationsUid,
                            updateVisitMedicationParams.NorsaviaClientUtil);
                }
            }
            else
            {
                relVisitMedication.ScriptSave = true;
            }

            // The RFS message id and audit are handled independently of the PMBC branch, so an
            // RFS-only response still records its id.
            if (formularyResults?.ResponseRFS != null)
            {
                if (!string.IsNullOrEmpty(formularyResults.ResponseRFS.ResponseID))
                {
                    relVisitMedication.FormularyXML.RFSMessageID = formularyResults.ResponseRFS.ResponseID;
                }

                if (formularyResults.ResponseRFS.Metric != null)
                {
                    List<AppService.Core.Models.Surescripts.RFS.MetricDto> metricList = new List<AppService.Core.Models.Surescripts.RFS.MetricDto>();
                    metricList.Add(formularyResults.ResponseRFS.Metric);
                    RepresentativeFormularyService.FlushAudit(updateVisitMedicationParams.PrmServerContext, updateVisitMedicationParams.CustomerNumber, metricList,
                        updateVisitMedicationParams.NorsaviaClientUtil);
                }
            }

            if (formularyResults?.ResponseRTPS != null)
            {
                // Only an approved real-time response is recorded; any other status leaves the
                // stored transaction id and the send flag as they were.
                if (formularyResults.ResponseRTPS?.Status == StatusEnum.Approved)
                {
                    // A new or different approval id resets RxDispostionSend so the disposition is
                    // sent again. Re-saving with the same id leaves the flag alone.
                    if (relVisitMedication.FormularyXML.ConnectiveRxTransactionID == null ||
                        !relVisitMedication.FormularyXML.ConnectiveRxTransactionID.Equals(
                            formularyResults?.ResponseRTPS?.ResponseID))
                    {
                        //New Approval, Resend
                        relVisitMedication.eRxRequest.RxDispostionSend = false;
                    }

                    relVisitMedication.FormularyXML.ConnectiveRxTransactionID = formularyResults.ResponseRTPS?.ResponseID;
                }
            }
            
            PatienteRxEligibility eligibility = relVisitMedication.MedicationSIG.PatienteRxEligibility;
            // The SIG's eligibility is copied to the account only for prescriptions that are not
            // administered and not given as samples.
            if (account != null && !relVisitMedication.MedicationSIG.IsAdministered && !relVisitMedication.MedicationSIG.IsSampleGiven)
            {
                account.PatienteRxEligibility = eligibility;
            }

            ListPharmacy pharmacy = relVisitMedication.MedicationSIG.Pharmacy;
            // patient is only dereferenced here, when the SIG has a pharmacy.
            if (pharmacy != null)
            {
                patient.AddPharmacy(pharmacy);
            }

            // The desktop path skips this step; ProcessFromDesktop performs the equivalent
            // procedure handling separately.
            if (!updateVisitMedicationParams.FromDesktop)
            {
                ProcessRelVisitMedication(visit, relVisitMedication, updateVisitMedicationParams.CurrentUserGuid, updateVisitMedicationParams.PreviousProcedure);
            }
        }

        /// <summary>
        /// Makes sure the SIG's procedure appears once as a performed visit procedure, and drops
        /// the previous one when the procedure changed. The creator name comes from looking up
        /// loginUid, and is "" when no person is found.
        /// </summary>
        private void UpdateVisitProcedure(Visit visit, RelVisitMedication relVisitMedication, Guid loginUid, VisitProcedure previousProcedure)
        {
            Person person = new PersonFactory(visit.Context).FindObject(loginUid);
            string createdByFullName = person?.FullName ?? string.Empty;
            ListProcedure procedure = relVisitMedication.MedicationSIG?.Procedure;
            if (procedure != null)
            {
                // do we already have this procedure?
                VisitProcedure vp = GetVisitProcedure(visit.Context, visit.VisitUid, procedure.ProcedureUid);
                // A new visit procedure is created only when no performed one for this procedure
                // exists on the visit. When one already exists, VisitProcedureUid on the visit
                // medication is not changed.
                if (vp == null)
                {
                    var newVisitProcedure = visit.VisitItemCreate<VisitProcedure>(createdByFullName, loginUid);
                    newVisitProcedure.IsPerformed = true;
                    newVisitProcedure.SetProcedure(procedure);
                    if (procedure.RelProcedureCategoryProcedure.Count > 0)
                    {
                        // The category comes from the first procedure-category link, if any.
                        newVisitProcedure.ProcedureCategoryUid = procedure.RelProcedureCategoryProcedure[0].ProcedureCategoryUid;
                    }
                    newVisitProcedure.ProcedureModifier1Uid = procedure.ProcedureModifier1Uid;
                    newVisitProcedure.ProcedureModifier2Uid = procedure.ProcedureModifier2Uid;
                    newVisitProcedure.ProcedureModifier3Uid = procedure.ProcedureModifier3Uid;
                    newVisitProcedure.ProcedureModifier4Uid = procedure.ProcedureModifier4Uid;

                    // The new procedure goes after the performed ones. Items that are not
                    // performed, and the new procedure itself, count as 0. For example, performed
                    // orders 1 and 3 give 4, and with no other performed procedure the result is
                    // 1.
                    int newDisplayOrder = 1 + visit.VisitProcedureVisit.Max(x => x.IsPerformed && x.VisitProcedureUid != newVisitProcedure.VisitProcedureUid ? x.DisplayOrder : 0);
                    newVisitProcedure.DisplayOrder = newDisplayOrder;

                    newVisitProcedure.GlobalPeriodDays = 0;
                    // Unit falls back to 1 when the procedure has none.
                    newVisitProcedure.Unit = procedure.UnitNull.HasValue ? procedure.Unit : 1;

                    // this ties the relVisitMedication to the visitProcedure
                    relVisitMedication.VisitProcedureUid = newVisitProcedure.VisitProcedureUid;
                }
            }

            // The previous procedure is deleted when its procedure differs from the current one,
            // including when the SIG no longer has a procedure, since Equals(null) is false.
            // Keeping the same procedure keeps the old visit procedure.
            if (previousProcedure != null &&
                (!previousProcedure.ProcedureUid.Equals(procedure?.ProcedureUid)))
            {
                visit.VisitItemDelete(previousProcedure, createdByFullName, loginUid);
            }
        }

        /// <summary>
        /// Marks medications as checked in the visit complexity, calls SetPatientTakesNoMedication
        /// with false for this visit, and then updates the visit procedure.
        /// </summary>
        private void ProcessRelVisitMedication(Visit visit, RelVisitMedication relVisitMedication, Guid loginUid, VisitProcedure previousProcedure)
        {
            ObjectContext objectContext = visit.Context;
            VisitComplexity visitComplexity = visit.GetVisitComplexity();
            visitComplexity.MedicationChecked = (short)1;
            _patientHistoryUtil.SetPatientTakesNoMedication(objectContext, visit.PatientUid, visit.VisitUid, visit, visit.VisitDate, false);

            UpdateVisitProcedure(visit, relVisitMedication, loginUid, previousProcedure);
        }
        
        /// <summary>
        /// Creates a new visit medication and an empty SIG in the given context, reusing the DTO's
        /// id when it has one. It links them to the visit, stamps the creator and local time, and
        /// then hands off to EditPrescription as a prescription entry.
        /// </summary>
        public CommandResult<RelVisitMedication> AddPrescription(
            ObjectContext objectContext, 
            Guid currentUserId,
            ConsentParameters consentParameters, 
            PRMServerContext serverContext, 
            string customerNumber, 
            INorsaviaClientUtil norsaviaClientUtil, 
            Visit visit,
            SigwriterResultsDto prescription)
        {
            Guid relVisitMedicationUid = prescription.RelVisitMedicationId.HasValue ? prescription.RelVisitMedicationId.GetValueOrDefault() : Guid.NewGuid();
            RelVisitMedication relVisitMedication = new RelVisitMedicationFactory(objectContext)
                .CreateObject(relVisitMedicationUid);
            var medicationSig = new MedicationSIGFactory(objectContext).CreateObject();
            relVisitMedication.Visit = visit;
            relVisitMedication.MedicationSIG = medicationSig;
            medicationSig.CreatedBy = currentUserId;
            medicationSig.CreatedDateTime = DateTime.Now;
            return EditPrescription(objectContext, currentUserId, consentParameters, 
                serverContext, customerNumber, norsaviaClientUtil, relVisitMedication, SigWriterType.PrescriptionEntry, prescription);
        }

        /// <summary>
        /// Same creation as AddPrescription, but the SIG is marked as revised and edited as a
        /// ChangePrescription.
        /// </summary>
        public CommandResult<RelVisitMedication> ChangePrescription(
            ObjectContext objectContext,
            Guid currentUserId,
            ConsentParameters consentParameters,
            PRMServerContext serverContext,
            string customerNumber,
            INorsaviaClientUtil norsaviaClientUtil,
            Visit visit,
            SigwriterResultsDto prescription)
        {
            Guid relVisitMedicationUid = prescription.RelVisitMedicationId.HasValue ? prescription.RelVisitMedicationId.GetValueOrDefault() : Guid.NewGuid();
            RelVisitMedication relVisitMedication = new RelVisitMedicationFactory(objectContext)
                .CreateObject(relVisitMedicationUid);
            var medicationSig = new MedicationSIGFactory(objectContext).CreateObject();
            relVisitMedication.Visit = visit;
            relVisitMedication.MedicationSIG = medicationSig;
            medicationSig.CreatedBy = currentUserId;
            medicationSig.CreatedDateTime = DateTime.Now;
            medicationSig.IsRevised = true;
            return EditPrescription(objectContext, currentUserId, consentParameters, 
                serverContext, customerNumber, norsaviaClientUtil, relVisitMedication, SigWriterType.ChangePrescription, prescription);
        }

        [Obsolete]
        public void EditPrescriptionDiagnosis(ObjectContext objectContext, RelVisitMedication relVisitMedication, SigWriterType sigType)
        {
            MedicationSIG medicationSig = relVisitMedication.MedicationSIG;
        }

        /// <summary>
        /// ProcessProblemChanges appends any messages to the list; a single invalid result turns
        /// the whole call into a failure, otherwise the same medication is returned as success.
        /// </summary>
        public CommandResult<MedicationSIG> EditPrescriptionDiagnosis(
            SigWriterType sigType,
            MedicationSIG medication,
            List<PatientProblemDiagnosisDto> Problems)
        {
            var validationResults = new List<ValidationResult>();

            _sigwriterService.ProcessProblemChanges(sigType, medication, Problems, validationResults);

            var validation = new ValidationResults(validationResults);
            return !validation.IsValid ? CommandResult.Failure<MedicationSIG>(validation) : CommandResult.Success(medication);
        }

        /// <summary>
        /// Fills and saves a visit medication from the editor DTO. The order is: resolve the
        /// prescriber, resolve and assign the drug, populate the SIG, set the provider, handle the
        /// monograph, record submission state, and finally chain repeat SIGs. Each failure returns
        /// at once without removing objects already created in the context, so the caller decides
        /// what happens to the context.
        /// </summary>
        public CommandResult<RelVisitMedication> EditPrescription(
            ObjectContext objectContext, 
            Guid currentUserId,
            ConsentParameters consentParameters, 
            PRMServerContext serverContext, 
            string customerNumber, 
            INorsaviaClientUtil norsaviaClientUtil, 
            RelVisitMedication relVisitMedication,
            SigWriterType sigType, 
            SigwriterResultsDto prescription)
        {
            relVisitMedication.IsNotesFreeEnabled = false;
            relVisitMedication.IsNotesMoveEnabled = false;

            MedicationSIG medicationSig = relVisitMedication.MedicationSIG; 
            // Captured before anything changes, so UpdateVisitProcedure can delete the old
            // procedure when the SIG's procedure is switched.
            VisitProcedure previousProcedure = relVisitMedication.VisitProcedure;
            Visit visit = relVisitMedication.Visit;

            // Provider
            Guid providerUid = Guid.Empty;
            // When the type cannot set a prescriber, providerUid stays Guid.Empty and is still
            // written to the SIG below.
            if (_sigwriterService.CanSetPrescriber(sigType))
            {
                // Sample entries keep the SIG's existing provider. Every other type that can set a
                // prescriber needs a provider who exists and can sign Rx, plus delegate rights
                // unless the type skips that check.
                if (!CanChangePrescriber(sigType))
                {
                    providerUid = medicationSig.ProviderUid;
                }
                else
                {
                    if (prescription.Prescriber == null || prescription.Prescriber.Id == Guid.Empty)
                    {
                        return CommandResult.Failure<RelVisitMedication>("prescriber is required");
                    }

                    var prescriberId = prescription.Prescriber.Id;
                    var provider = new ProviderFactory(objectContext).FindObject(prescriberId);
                    if (provider == null)
                    {
                        return CommandResult.Failure<RelVisitMedication>($"prescriber isn't a provider ('{prescriberId}')");
                    }

                    if (!provider.CanSignRx)
                    {
                        return CommandResult.Failure<RelVisitMedication>($"prescriber can't sign Rx ('{prescriberId}')");
                    }

                    if (EnforcePrescriberPermissions(sigType) && !_delegateSecurityService.CanCreatePrescriptionAsEmrProvider(provider))
                    {
                        return CommandResult.Failure<RelVisitMedication>($"You don't have rights to prescribe for the prescriber ('{prescriberId}')");
                    }

                    providerUid = provider.PersonUid;
                }
            }

            // Drug
            var drugDto = _rxDrugService.GetDrugFromSelectedDrug(objectContext, consentParameters, prescription.Drug);
            // A drug that cannot be resolved fails before the SIG is touched.
            if (drugDto == null)
            {
                return CommandResult.Failure<RelVisitMedication>($"couldn't find drug ('{prescription.Drug?.DrugId}')");
            }

            var drug = new DrugItem(drugDto);
            // The drug is assigned before PopulateMedicationFromSigwriterResults runs, so the
            // populate step sees the resolved drug on the SIG.
            drug.AssignToMedicationSIG(medicationSig);

            // Drug options
            var results = _sigwriterService.PopulateMedicationFromSigwriterResults(
                sigType, 
                prescription, 
                medicationSig, 
                currentUserId);

            // A failed populate returns after the drug was already assigned, leaving the SIG
            // partly filled in the context.
            if (!results.IsValid)
            {
                return CommandResult.Failure<RelVisitMedication>(results, "");
            }

            // Provider
            medicationSig.ProviderUid = providerUid;

            // Include monograph
            if (!prescription.FromDesktop)
            {
                ProcessIncludeMonograph(prescription.IncludeMonograph, sigType, drugDto, visit, medicationSig);
            }

            // Types that cannot send Surescripts flags pass null for prior auth and specialty,
            // which AddVisitMedication treats as false.
            bool canSendSurescripts = _sigwriterService.CanSendSurescriptsFlags(sigType);
            
            var updateParams = new UpdateVisitMedicationParams
            {
                NorsaviaClientUtil = norsaviaClientUtil,
                CurrentUserGuid = currentUserId,
                CustomerNumber = customerNumber,
                FormularyResults = prescription.FormularyResults,
                PreviousProcedure = previousProcedure,
                PrmServerContext = serverContext,
                SendPriorAuth = canSendSurescripts ? prescription.SendPriorAuth : null,
                SendIsSpecialty = canSendSurescripts ? prescription.SendIsSpecialty : null,
                SpecialtySureScriptsDownloadDateTime = prescription.SpecialtySureScriptsDownloadDateTime,
                FromDesktop = prescription.FromDesktop,
            };

            AddVisitMedication(visit, relVisitMedication, updateParams);

            // Repeat SIGs are chained only after the visit medication is fully recorded, and only
            // for types that allow it. A validation failure here still leaves the main
            // prescription in the context.
            if (prescription.RepeatSigCount.HasValue && CanRepeatSig(sigType))
            {
                results = PerformRepeatSig(prescription.RepeatSigCount.Value, medicationSig, relVisitMedication);
                if (!results.IsValid)
                {
                    return CommandResult.Failure<RelVisitMedication>(results, "");
                }
            }

            // Success is returned through the implicit conversion from RelVisitMedication to the
            // command result.
            return relVisitMedication;
        }

        /// <summary>
        /// Runs the same prescriber checks as EditPrescription but collects messages instead of
        /// failing. A missing or unknown prescriber returns at once with a single message, while
        /// the signing and rights checks can both be added. An empty list means no restrictions.
        /// The SampleEntry and CanSetPrescriber rules are not consulted here.
        /// </summary>
        public List<string> EditPrescriptionRestrictionList(ObjectContext objectContext, Guid? prescriberId, SigWriterType sigType = SigWriterType.PrescriptionEntry)
        {
            List<string> restrictions = new List<string>();
            if (!prescriberId.HasValue || prescriberId.Value == Guid.Empty)
            {
                restrictions.Add("Prescriber is required");
                return restrictions;
            }

            var provider = new ProviderFactory(objectContext).FindObject(prescriberId.Value);
            if (provider == null)
            {
                restrictions.Add("Prescriber isn't a provider");
                return restrictions;
            }

            if (!provider.CanSignRx)
            {
                restrictions.Add("Prescriber can't sign Rx");
            }

            if (EnforcePrescriberPermissions(sigType) && !_delegateSecurityService.CanCreatePrescriptionAsEmrProvider(provider))
            {
                restrictions.Add("You don't have rights to prescribe for the prescriber");
            }

            return restrictions;
        }

        /// <summary>
        /// Keeps the visit's patient monograph in step with the request. It is added when allowed,
        /// requested and absent, and removed when present but not requested or not allowed, so
        /// repeated calls do not duplicate it. visit must not be null.
        /// </summary>
        private void ProcessIncludeMonograph(bool includeMonograph, SigWriterType sigType, DrugDto selectedDrug, Visit visit, MedicationSIG medication)
        {
            if (medication == null)
            {
                return;
            }

            var vef = _visitUtil.GetPatientMonograph(visit.VisitUid, medication);
            if (_sigwriterService.CanIncludeMonograph(sigType, selectedDrug) && includeMonograph)
            {
                if (vef == null)
                {
                    _visitUtil.AddPatientMonograph(visit.VisitUid, medication);
                }
            }
            else if (vef != null)
            {
                _visitUtil.RemovePatientMonograph(visit.VisitUid, medication);
            }
        }

        /// <summary>
        /// Copies the provider default SIG's identifiers, name and notes into the DTO one to one.
        /// </summary>
        public DefaultSigDto GetDefaultSigDtoFromMedication(ProviderDefaultSIG providerDefaultSig)
        {
            var dto = new DefaultSigDto()
            {
                ExternalId = providerDefaultSig.ExternalID,
                KdbConfigurationId = providerDefaultSig.KdbConfigurationUid,
                MedicationSigId = providerDefaultSig.MedicationSIGUid,
                Name = providerDefaultSig.Name,
                Notes = providerDefaultSig.Notes,
                ProviderDefaultSigId = providerDefaultSig.ProviderDefaultSIGUid
            };
            return dto;
        }

        /// <summary>
        /// Only sample entries keep the prescriber already on the SIG; every other type takes the
        /// prescriber from the DTO.
        /// </summary>
        private bool CanChangePrescriber(SigWriterType sigType)
        {
            if (sigType == SigWriterType.SampleEntry)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The three by-letter types cannot repeat a SIG; every other type can.
        /// </summary>
        private bool CanRepeatSig(SigWriterType sigType)
        {
            if (sigType == SigWriterType.AddControlledSubstancesByLetter ||
                sigType == SigWriterType.CancelPrescriptionByLetter ||
                sigType == SigWriterType.ChangePrescriptionByLetter)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only adding controlled substances by letter skips the delegate rights check on the
        /// prescriber.
        /// </summary>
        private bool EnforcePrescriberPermissions(SigWriterType sigType)
        {
            if (sigType == SigWriterType.AddControlledSubstancesByLetter)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the first performed visit procedure for this procedure on the visit, or null
        /// when Find returns null or no match exists.
        /// </summary>
        private VisitProcedure GetVisitProcedure(ObjectContext objectContext, Guid visitUid, Guid procedureUid)
        {
            var vpf = new VisitProcedureFactory(objectContext);
            var visitProcedures = vpf.Find(
                "VisitUid = {0} and IsPerformed = 1 and ProcedureUid = {1}",
                new object[] { visitUid, procedureUid }
            );

            if (visitProcedures == null)
            {
                return null;
            }
            return visitProcedures.FirstOrDefault();
        }

        /// <summary>
        /// Desktop counterpart of the last step of AddVisitMedication. It associates the procedure
        /// with the SIG first and then updates the visit. A null visit medication makes it a no-op.
        /// </summary>
        public void ProcessFromDesktop(RelVisitMedication rvm, Guid currentUserId, ProcedureDto procedure, DrugDto drug, SigWriterType sigType, bool includeMonograph, bool isSampleGiven)
        {
            if (rvm == null)
            {
                return;
            }

            // Captured before AssociateProcedure changes the SIG, so a changed procedure can
            // remove the old visit procedure.
            VisitProcedure previousProcedure = rvm.VisitProcedure;

            /* Define objects. */
            var validationResults = new List<ValidationResult>();

            _sigwriterService.AssociateProcedure(procedure, sigType, isSampleGiven,
                rvm.MedicationSIG, validationResults);

            // Prescription entries also update visit complexity and the takes-no-medication flag;
            // other types only update the procedure.
            if (sigType == SigWriterType.PrescriptionEntry)
            {
                ProcessRelVisitMedication(rvm.Visit, rvm, currentUserId, previousProcedure);
            }
            else
            {
                UpdateVisitProcedure(rvm.Visit, rvm, currentUserId, previousProcedure);
            }

            ProcessIncludeMonograph(includeMonograph, sigType, drug, rvm.Visit, rvm.MedicationSIG);
        }

        /// <summary>
        /// Carries the save-time inputs from EditPrescription to AddVisitMedication. SendPriorAuth
        /// and SendIsSpecialty are null either when the type cannot send Surescripts flags or when
        /// the DTO left them unset; both cases are treated as false.
        /// </summary>
        private class UpdateVisitMedicationParams
        {
            public INorsaviaClientUtil NorsaviaClientUtil { get; set; }

            public Guid CurrentUserGuid { get; set; }

            public string CustomerNumber { get; set; }

            public FormularyDetailsDto FormularyResults { get; set; }

            public VisitProcedure PreviousProcedure { get; set; }

            public PRMServerContext PrmServerContext { get; set; }

            public bool? SendPriorAuth { get; set; }

            public bool? SendIsSpecialty { get; set; }

            public bool FromDesktop { get; set; }

            public DateTime? SpecialtySureScriptsDownloadDateTime { get; set; }
        }
    }
}
