/*
 * Builds and edits a patient's medication history for prescribing screens. AddPrescription creates
 * a patient-medication record and its SIG from a selected drug. GetRxHistory loads the records
 * valid on the visit date, then SortGroupFilterPatientMedicationList sorts them, collapses related
 * rows and places them in sort groups. ProcessGroup and MapPatientMedication turn each record into
 * display data with action permissions, and MapGroupedPatientMedicationList nests the groups under
 * up to three header levels as DTOs. All entity work goes through the caller's ObjectContext, and
 * the only direct SaveChanges call is in SetPatientTakesNoMedications, gated by autoSaveChanges.
 */
using AppService.Core.Models.FNC.Rx;
using AppService.Core.Models.Medication;
using AppService.Core.Repositories.Medication;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util;
using cyviRix.FrameworkBO.Util.RxFDB;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static cyviRix.FrameworkBO.Interfaces.GroupedPatientMedicationList;
using DrugItem = cyviRix.FrameworkBO.Util.RxFDB.DrugItem;

namespace cyviRix.FrameworkBO.Rx
{

    public class HistoryRxService : IHistoryRxService
    {
        /// <summary>
        /// Collaborators for drug descriptions, patient-history flags, drug lookup and info
        /// buttons, and SIG-writer population and rights.
        /// </summary>
        private readonly IDrugCommonUtility _drugCommonUtility;
        private readonly IPatientHistoryUtil _patientHistoryUtil;
        private readonly IRxDrugService _rxDrugService;
        private readonly ISigwriterService _sigwriterService;
        /// <summary>
        /// Placeholder stop-date text; MapPatientMedication uses it as the default and derives
        /// HasStopDate by comparing against it.
        /// </summary>
        private const string missStopDate = "(none)";

        public HistoryRxService(
            IDrugCommonUtility drugCommonUtility,
            IPatientHistoryUtil patientHistoryUtil,
            IRxDrugService rxDrugService,
            ISigwriterService sigwriterService)
        {
            _drugCommonUtility = drugCommonUtility;
            _patientHistoryUtil = patientHistoryUtil;
            _rxDrugService = rxDrugService;
            _sigwriterService = sigwriterService;
        }

        /// <summary>
        /// Creates a RelPatientMedication and a MedicationSIG in the given context, links them,
        /// fills the SIG from the resolved drug, and adds the record to the patient. It does not
        /// save the context. On success the new record is returned through CommandResult's implicit
        /// conversion.
        /// </summary>
        public CommandResult<RelPatientMedication> AddPrescription(
            ObjectContext objectContext,
            Guid currentUserId,
            ConsentParameters consentParameters,
            Patient patient,
            Visit visit,
            SigwriterResultsDto prescription,
            bool skippedSigwriter)
        {
            var rpmFactory = new RelPatientMedicationFactory(objectContext);
            var rpm = rpmFactory.CreateObject();

            var msFactory = new MedicationSIGFactory(objectContext);
            var ms = msFactory.CreateObject();
            rpm.MedicationSIG = ms;

            // With no visit, the record is tied to Guid.Empty and today's date, so it becomes
            // active today.
            var visitUid = visit?.VisitUid ?? Guid.Empty;
            var visitDate = visit?.VisitDate ?? NeoDate.Today;

            rpm.ActiveDate = visitDate;
            rpm.EnteredFromVisitUid = visit?.VisitUid ?? Guid.Empty;

            // Resolves the selected drug. If this fails, the method returns a failure before the
            // record is added to the patient's list.
            var drug = _rxDrugService.GetDrugFromSelectedDrug(objectContext, consentParameters, prescription.Drug);
            if (drug == null)
            {
                return CommandResult.Failure<RelPatientMedication>($"couldn't find drug ('{prescription.Drug?.DrugId}')");
            }
            var drugItem = new DrugItem(drug);

            drugItem.AssignToMedicationSIG(ms);
            ms.CreatedBy = currentUserId;
            ms.CreatedDateTime = DateTime.Now;

            // When the SIG writer was skipped, the SIG gets a single blank detail at display order
            // 1 and no provider. Otherwise the SIG-writer results fill the SIG, and the prescriber
            // becomes its provider.
            if (skippedSigwriter)
            {
                var sfFactory = new SIGDetailFactory(objectContext);
                var sigDetail = sfFactory.CreateObject();
                sigDetail.DisplayOrder = 1;
                sigDetail.MedicationSIG = ms;
            }
            else
            {
                _sigwriterService.PopulateMedicationFromSigwriterResults(SigWriterType.EPrescribePrescription, prescription, ms, currentUserId);
                ms.ProviderUid = prescription.Prescriber?.Id ?? Guid.Empty;
            }

            patient.RelPatientMedicationPatient.Add(rpm);

            // Clears the "takes no medication" flag only for a SIG-writer prescription that is
            // already active on the visit date. A skipped-SIG record leaves the flag unchanged.
            if (!skippedSigwriter && rpm.IsActiveDrug(visitDate.DateTime))
            {
                _patientHistoryUtil.SetPatientTakesNoMedication(objectContext, patient.PersonUid, visitUid, visit, visitDate, false);
            }

            // Marks medications as checked on the visit's complexity record when the visit has
            // one.
            var complexity = visit?.GetVisitComplexity();
            if (complexity != null)
            {
                complexity.MedicationChecked = 1;
            }

            return rpm;
        }

        /// <summary>
        /// Returns the patient's medications active on visitDate. Unless skipLoadPatientMedication
        /// is set, it first bulk-loads them into the context and primes the SIG cache. The query
        /// then runs only against objects already in the context, so a caller that skips loading
        /// must have loaded them before.
        /// </summary>
        public IEntityObjectList<RelPatientMedication> GetPatientMedicationList(
            ObjectContext objectContext,
            Guid patientUid,
            NeoDate visitDate,
            bool skipLoadPatientMedication)
        {
            if (!skipLoadPatientMedication)
            {
                objectContext.FetchEntityList("LoadPatientMedication", "@p_PatientUid", patientUid);
                MedicationSIG.SetMedicationSIGCache(objectContext);
            }

            var fs = new FetchSpecification<RelPatientMedication>(objectContext);
            // Active means started on or before the date and not yet inactive. Example: ActiveDate
            // 1 Mar, InactiveDate 10 Mar, visit 10 Mar gives exclusion, because InactiveDate must
            // be strictly later.
            fs.Qualifier = Qualifier.Format("PatientUid = {0} and (InactiveDate = null or InactiveDate > {1}) and ActiveDate <= {1}", patientUid, visitDate);

            var patientMedicationList = fs.GetLocalObjects();

            return patientMedicationList;
        }

        /// <summary>
        /// Reports the "takes no medications" flag and whether the user may change it. The flag can
        /// only be changed while the patient has no active meds on the visit date.
        /// </summary>
        public PatientTakesNoMedicationsDto GetPatientTakesNoMedications(ObjectContext objectContext, Guid patientId, Visit visit, bool autoSaveChanges)
        {
            var visitUid = visit?.VisitUid ?? Guid.Empty;
            var visitDate = visit?.VisitDate ?? NeoDate.Today;

            var value = PatientHistory.PatientTakesNoMedication(objectContext, patientId, false);
            var canChange = !PatientHistory.HasActiveMeds(objectContext, patientId, visitUid, visitDate, null, null, false);
            // A stored "takes no meds" value that contradicts existing active meds is corrected to
            // false and written back, and saved if autoSaveChanges is set. Example: flag true with
            // one active med returns CanChange false and Value false.
            if (!canChange && value)
            {
                value = false;
                SetPatientTakesNoMedications(objectContext, patientId, visit, value, autoSaveChanges);
            }

            return new PatientTakesNoMedicationsDto
            {
                CanChange = canChange,
                Value = value,
            };
        }

        public void SetPatientTakesNoMedications(ObjectContext objectContext, Guid patientId, Visit visit, bool patientTakesNoMeds, bool autoSaveChanges)
        {
            var visitUid = visit?.VisitUid ?? Guid.Empty;
            var visitDate = visit?.VisitDate ?? NeoDate.Today;

            // The visit may be null, in which case Guid.Empty and today are recorded.
            PatientHistory.SetPatientTakesNoMedication(objectContext, patientId, visitUid, visit, visitDate, patientTakesNoMeds, null, null, false);

            if (autoSaveChanges) objectContext.SaveChanges();
        }

        /// <summary>
        /// Loads, sorts, groups and maps the patient's history for the visit date, then attaches
        /// the "takes no meds" state. That step may correct and save the flag.
        /// </summary>
        public RxHistoryDto GetRxHistory(
            ObjectContext objectContext,
            Guid patientId,
            Visit visit,
            Guid filterId,
            string infoButtonBaseUrl,
            bool skipLoadPatientMedication,
            bool autoSaveChanges)
        {
            var visitDate = visit?.VisitDate ?? NeoDate.Today;
            var patientMedicationList = GetPatientMedicationList(objectContext, patientId, visitDate, false);
            var groupedPml = SortGroupFilterPatientMedicationList(objectContext, patientMedicationList, infoButtonBaseUrl, visitDate, filterId);

            var groups = MapGroupedPatientMedicationList(groupedPml, visitDate.DateTime);

            var patientTakesNoMeds = GetPatientTakesNoMedications(objectContext, patientId, visit, autoSaveChanges);

            // TotalHistoryMedications counts every loaded record, including rows later skipped in
            // SortGroupFilterPatientMedicationList.
            var rxHistoryDto = new RxHistoryDto
            {
                Groups = groups,
                PatientTakesNoMeds = patientTakesNoMeds,
                TotalHistoryMedications = patientMedicationList.Count,
            };
            return rxHistoryDto;
        }

        /// <summary>
        /// Converts the grouped list into DTOs. Without group labels, each group becomes one flat,
        /// headerless DTO. With labels, ParentPath is split on " |" into one to three header
        /// titles, and group_0, group_1 and group_2 hold the most recent header at each depth.
        /// Consecutive groups that share a leading title nest under the same parent.
        /// </summary>
        private List<RxHistoryDto.RxHistoryMedicationGroupDto> MapGroupedPatientMedicationList(GroupedPatientMedicationList groupedPml, DateTime visitDate)
        {
            var groups = new List<RxHistoryDto.RxHistoryMedicationGroupDto>();

            RxHistoryDto.RxHistoryMedicationGroupDto group_0 = null;
            RxHistoryDto.RxHistoryMedicationGroupDto group_1 = null;
            RxHistoryDto.RxHistoryMedicationGroupDto group_2 = null;


            foreach (var pmlGroup in groupedPml.Groups)
            {
                RxHistoryDto.RxHistoryMedicationGroupDto group_n;
                if (!groupedPml.PrintGroupLabels)
                {
                    group_n = new RxHistoryDto.RxHistoryMedicationGroupDto();
                    groups.Add(group_n);
                }
                else
                {
                    // Example: "A |B |X" followed by "A |B |Y" reuses headers A and B, and Y is
                    // added under B beside X.
                    var pathSplit = pmlGroup.ParentPath.Split(new string[] { " |" }, StringSplitOptions.RemoveEmptyEntries);

                    // A one-level path always opens a new top header. Deeper paths open one only
                    // when the top title differs from the current one, and doing so resets the
                    // lower levels.
                    if (pathSplit.Length == 1 || group_0 == null || group_0.Header.Title != pathSplit[0])
                    {
                        group_n = new RxHistoryDto.RxHistoryMedicationGroupDto
                        {
                            Header = new RxHistoryDto.RxHistoryMedicationGroupHeaderDto
                            {
                                Title = pathSplit[0],
                            },
                        };
                        group_0 = group_n;
                        group_1 = null;
                        group_2 = null;

                        groups.Add(group_0);
                    }
                    // A two-level path always adds a new second-level header under group_0, even
                    // when the title repeats. A three-level path reuses group_1 when the title
                    // matches.
                    if (pathSplit.Length == 2 || (pathSplit.Length > 2 && (group_1 == null || group_1.Header.Title != pathSplit[1])))
                    {
                        group_n = new RxHistoryDto.RxHistoryMedicationGroupDto
                        {
                            Header = new RxHistoryDto.RxHistoryMedicationGroupHeaderDto
                            {
                                Title = pathSplit[1],
                            },
                        };
                        group_1 = group_n;
                        group_2 = null;

                        if (group_0.Groups == null) group_0.Groups = new List<RxHistoryDto.RxHistoryMedicationGroupDto>();
                        group_0.Groups.Add(group_1);
                    }
                    if (pathSplit.Length == 3)
                    {
                        group_n = new RxHistoryDto.RxHistoryMedicationGroupDto
                        {
                            Header = new RxHistoryDto.RxHistoryMedicationGroupHeaderDto
                            {
                                Title = pathSplit[2],
                            },
                        };
                        group_2 = group_n;

                        if (group_1.Groups == null) group_1.Groups = new List<RxHistoryDto.RxHistoryMedicationGroupDto>();
                        group_1.Groups.Add(group_2);
                    }
                    // The group's medications attach to the deepest header of its own path. Paths
                    // with more than three levels throw ArgumentException.
                    switch (pathSplit.Length)
                    {
                        case 1: group_n = group_0; break;
                        case 2: group_n = group_1; break;
                        case 3: group_n = group_2; break;
                        default: throw new ArgumentException();
                    }
                }

                group_n.Subgroups = new List<RxHistoryDto.RxHistoryMedicationSubgroupDto>();
                foreach (var pmlSubgroup in pmlGroup.Subgroups)
                {
                    var subgroup = new RxHistoryDto.RxHistoryMedicationSubgroupDto
                    {
                        Medications = new List<RxHistoryMedicationDto>(),
                    };
                    group_n.Subgroups.Add(subgroup);

                    // After ProcessGroup's sort, the first medication of each subgroup becomes
                    // PrimaryMedication and the rest fill Medications. An empty subgroup leaves
                    // PrimaryMedication unset.
                    bool isFirst = true;
                    foreach (var patientMedication in pmlSubgroup.PatientMedications)
                    {
                        var medication = MapGroupedPatientMedication(patientMedication);

                        if (isFirst)
                        {
                            isFirst = false;
                            subgroup.PrimaryMedication = medication;
                        }
                        else
                        {
                            subgroup.Medications.Add(medication);
                        }
                    }
                }
            }
            return groups;
        }

        /// <summary>
        /// Copies one PmlPatientMedication into its DTO form. Sig is null when the record has no
        /// MedicationSIG. InfoButtonData is dereferenced, so it must be present.
        /// </summary>
        public RxHistoryMedicationDto MapGroupedPatientMedication(PmlPatientMedication patientMedication)
        {
            // InfoButtonData
            var infoButtonData = new InfoButtonDto
            {
                ErrorMessage = patientMedication.InfoButtonData.ErrorMessage,
                IsUrlValid = patientMedication.InfoButtonData.IsUrlValid,
                Url = patientMedication.InfoButtonData.Url,
            };

            // Sig
            var sig = patientMedication.RelPatientMedication.MedicationSIG != null
                ? new RxHistoryMedicationDto.MedicationSig
                {
                    DrugName = patientMedication.RelPatientMedication.MedicationSIG.DrugName,
                    FdbMedId = patientMedication.RelPatientMedication.MedicationSIG.FDB_MEDID,
                    NDC = patientMedication.RelPatientMedication.MedicationSIG.NDC,
                    RXNORMCode = patientMedication.RelPatientMedication.MedicationSIG.RXNORMCode,
                }
                : null;

            // medication
            var medicationDto = new RxHistoryMedicationDto
            {
                CanChanglanleRiation = patientMedication.CanChanglanleRiation,
                CanDelete = patientMedication.CanDelete,
                CanDiscontinue = patientMedication.CanDiscontinue,
                CanPrint = patientMedication.CanPrint,
                CanRefill = patientMedication.CanRefill,
                CanSelect = patientMedication.CanSelect,
                CanShowPdr = patientMedication.CanShowPdr,
                Description = patientMedication.MedName,
                HasStopDate = patientMedication.HasStopDate,
                InfoButtonData = infoButtonData,
                IsActive = patientMedication.IsActive,
                IsDeleted = patientMedication.IsDeleted,
                IsDiscontinued = !string.IsNullOrEmpty(patientMedication.MedName) && patientMedication.MedName.Contains("D/C") && !patientMedication.IsDeleted,
                IsHighRisk = patientMedication.IsHighRisk,
                IsHazardousDrug = patientMedication.IsHazardousDrug,
                IsMaintenanceAfterStopDate = patientMedication.IsMaintenanceDrugPastStopDate,
                IsPatientInput = patientMedication.IsPatientInput,
                Pharmacy = patientMedication.Pharamacy,
                ProviderName = patientMedication.ProviderName,
                ProviderId = patientMedication.ProviderId,
                RelPatientMedicationUid = patientMedication.RelPatientMedication.RelPatientMedicationUid,
                RelVisitMedicationUid = patientMedication.RelPatientMedication.RelVisitMedicationUid,
                Sig = sig,
                StopDateDescription = patientMedication.StopDateString,
                StopDate = patientMedication.StopDate,
                StatusText = patientMedication.Status,
            };
            return medicationDto;
        }

        /// <summary>
        /// Gets a value indicating whether the refill button is visible for the given RelPatientMedication 
        /// based upon whether or not the SIG writer can be used to manage the given medication. All SIG writer 
        /// medications will have at least one MedId field populated so any medication without a populated 
        /// MedId field will return false for this property.
        /// </summary>
        /// <param name="rpm"></param>
        /// <returns></returns>
        private static bool IsRefillAllowed(RelPatientMedication rpm)
        {
            // A Guid.Empty MedicationSIGUid means no SIG is linked, so the id fields are never
            // read. After that, a non-zero, non-null FDB_MEDID, FDB_MNID or FDB_RMID is enough.
            // Example: all three zero and DrugName "X" gives true, while DrugName empty gives
            // false.
            if (rpm == null || rpm.MedicationSIGUid == Guid.Empty) return false;

            if (rpm.MedicationSIG.IsDBNullValue("FDB_MEDID") || rpm.MedicationSIG.FDB_MEDID == 0)
            {
                if (rpm.MedicationSIG.IsDBNullValue("FDB_MNID") || rpm.MedicationSIG.FDB_MNID == 0)
                {
                    // Allow a patient med that is just a SIG without med ids; the name is mandatory.
                    if (rpm.MedicationSIG.IsDBNullValue("FDB_RMID") || rpm.MedicationSIG.FDB_RMID == 0)
                    {
                        return !string.IsNullOrEmpty(rpm.MedicationSIG.DrugName);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Splits one sort group's medications, in their existing order, into subgroups. An active
        /// medication always starts a new subgroup. An inactive one joins the current subgroup when
        /// it has the same description (case-insensitive) and the same MEDID, or the same non-zero
        /// MEDID. prevDesc and prevFdbMedId change only when a subgroup starts, so matches are
        /// against the subgroup's first entry.
        /// </summary>
        private void ProcessGroup(
            PmlGroup pmlGroup,
            PatientMedicationHxSortGroup group,
            NeoDate visitDate,
            string infoButtonBaseUrl)
        {
            var prevDesc = string.Empty;
            int? prevFdbMedId = default;

            PmlSubgroup lastSubgroup = null;

            pmlGroup.ParentPath = group.path;
            foreach (RelPatientMedication rpm in group.patientMedicationList)
            {
                // MedicationSIG is assumed present for every record in the group.
                int medId_k = rpm.MedicationSIG.FDB_MEDID;

                var pmd = MapPatientMedication(infoButtonBaseUrl, visitDate, rpm);

                // For the first record, prevFdbMedId is null, so neither match condition can hold
                // and a subgroup is always created. lastSubgroup is therefore never null at the
                // Add.
                bool isNewSubgroup = (lastSubgroup == null);
                if (pmd.IsActive)
                {
                    isNewSubgroup = true;
                }
                else if (
                    (prevDesc != null && pmd.DrugDescription.ToUpper().Equals(prevDesc.ToUpper()) && prevFdbMedId == medId_k)
                    || (prevFdbMedId.HasValue && prevFdbMedId != 0 && prevFdbMedId == medId_k)
                    )
                {
                    isNewSubgroup = false;
                }
                else
                {
                    isNewSubgroup = true;
                }

                if (isNewSubgroup)
                {
                    prevDesc = pmd.DrugDescription;
                    prevFdbMedId = medId_k;

                    lastSubgroup = new PmlSubgroup
                    {
                        PatientMedications = new List<PmlPatientMedication>()
                    };
                    pmlGroup.Subgroups.Add(lastSubgroup);
                }

                lastSubgroup.PatientMedications.Add(pmd);
            }

            // Each subgroup is reordered after grouping. The comparer therefore decides which
            // entry MapGroupedPatientMedicationList shows as primary.
            foreach (var subgroup in pmlGroup.Subgroups)
            {
                subgroup.PatientMedications.Sort(0, subgroup.PatientMedications.Count, new PmlPatientMedication.PmlPatientMedicationListSortComparer());
            }
        }

        /// <summary>
        /// Builds display text, status flags, stop date, provider and action permissions for one
        /// record. MedName is the SIG text, optionally followed by a sample note and a
        /// discontinue-reason suffix. DrugDescription carries the MEDID suffix used for grouping
        /// comparisons.
        /// </summary>
        public PmlPatientMedication MapPatientMedication(string infoButtonBaseUrl, NeoDate visitDate, RelPatientMedication rpm)
        {
            // DateTime.MinValue serves as the "no date" threshold. Only stop dates after it count.
            var dtNull = DateTime.MinValue;

            StringBuilder sb = new StringBuilder();
            string ProviderName = string.Empty;
            Guid ProviderUid = Guid.Empty;
            string stopDateString = missStopDate;

            var isAdministered = rpm.MedicationSIG.IsAdministered;

            // The medication description part of the SIG is used to create the SIG description, with status and provider overridden in the end.
            var drugDescr = _drugCommonUtility.GetDrugDescriptionFromPatientMed(rpm, false);

            // Get the SIG depending on its source.
            string sigText = _drugCommonUtility.GetMedicationInstruction(rpm.MedicationSIG, 0, true);
            // SIG text falls back in order: formatted instruction, then stored FullTextSIG, then
            // the drug description taken before the MEDID suffix is appended.
            if (string.IsNullOrEmpty(sigText) && rpm.MedicationSIG != null && !rpm.MedicationSIG.IsDBNullValue("FullTextSIG"))
            {
                sigText = rpm.MedicationSIG.FullTextSIG;
            }

            if (string.IsNullOrEmpty(sigText) && rpm.MedicationSIG != null && !string.IsNullOrEmpty(drugDescr))
            {
                sigText = drugDescr;
            }

            // The sample note is appended even when the SIG text is empty, giving "; Sample was
            // given" on its own.
            if (rpm.MedicationSIG != null && rpm.MedicationSIG.IsSampleGiven)
            {
                sigText += "; Sample was given";
            }
            sb.Append(sigText);

            // only show if not active
            if (rpm.DCReasonComment().Length > 0 && rpm.MedicationSIG.GetMedicationStatus(visitDate) != MedicationStatus.Active)
            {
                // output refilled ones a slightly different way
                if (rpm.MedicationSIG.DiscontinueReasonUid == SystemGuid.DiscontinueReason_Refilled)
                {
                    // Refilled records get the reason comment appended directly, without the " -
                    // D/C reason:" prefix.
                    sb.Append(rpm.DCReasonComment());
                }
                else
                {
                    // This prefix contains "D/C", which MapGroupedPatientMedication searches
                    // MedName for to set IsDiscontinued on non-deleted records.
                    sb.Append(" - D/C reason:");
                    sb.Append(rpm.DCReasonComment());
                }
            }

            bool isActive = false;
            bool isDeleted = false;
            // Active and maintenance-past-stop-date both count as active. Deleted sets isDeleted.
            // Discontinued, historical and any other status leave both flags false.
            var status = rpm.MedicationSIG.GetMedicationStatus(visitDate);
            switch (status)
            {
                case MedicationStatus.Active:
                case MedicationStatus.MaintenPastStopDate:
                    isActive = true;
                    break;

                case MedicationStatus.Deleted:
                    isDeleted = true;
                    break;

                case MedicationStatus.Discontinued:
                    break;

                case MedicationStatus.Historical:
                    break;
            }

            // The stop date comes from OverallStopDate when it is set and later than MinValue,
            // otherwise from the computed overall start/stop dates. If neither gives a date, it
            // stays "(none)". The text uses the culture's short date format.
            if (!rpm.MedicationSIG.IsDBNullValue("OverallStopDate") && rpm.MedicationSIG.OverallStopDate > dtNull)
            {
                stopDateString = rpm.MedicationSIG.OverallStopDate.ToShortDateString();
            }
            else
            {
                var d1 = DateTime.MinValue;
                var d2 = DateTime.MinValue;
                rpm.MedicationSIG.GetOverallStartStopDates(ref d1, ref d2);
                if (d2 > dtNull)
                {
                    stopDateString = d2.ToShortDateString();
                }
            }

            #region Provider

            // A provider is looked up by the SIG's ProviderUid. If none is found, or the SIG has
            // none, free-text HxProvider is used and then "Unknown". ProviderId stays Guid.Empty
            // unless the lookup succeeded.
            if (rpm.MedicationSIG.ProviderUid != Guid.Empty)
            {
                var provider = new ProviderFactory(rpm.Context).FindFirst("PersonUid = {0}", rpm.MedicationSIG.ProviderUid);
                if (provider != null)
                {
                    ProviderName = provider.Person.Name;
                    ProviderUid = provider.PersonUid;
                }
            }

            // The SIG might have a Provider hard coded as text.
            if (rpm.MedicationSIG != null)
            {
                if (ProviderName == null || ProviderName.Trim() == "")
                {
                    ProviderName = rpm.MedicationSIG.HxProvider;
                }
            }

            // Unknown
            if (ProviderName == null || ProviderName.Trim() == "") ProviderName = "Unknown";
            #endregion

            #region Font, Prescribe

            // The same MEDID suffix helper is applied in SortGroupFilterPatientMedicationList, so
            // ProcessGroup compares descriptions built the same way.
            drugDescr += PatientMedicationHxSortItem.AppendMedIDToGroup(rpm.MedicationSIG.FDB_MEDID);

            bool canChangeMedication = false;
            bool canDelete = false;
            bool canDiscontinue = false;
            bool canPrint = false;
            bool canRefill = false;
            bool canSelect = false;
            bool canShowPdr = false;
            bool hasStopDate = stopDateString != missStopDate;
            bool canShowRefillButton = IsRefillAllowed(rpm);

            // Administered medications and SIGs that fail IsRefillAllowed get no discontinue,
            // change, print or refill actions. Among the rest, only active ones may be
            // discontinued, changed or printed, and printing also needs a linked visit medication.
            // Any that are not deleted may be refilled.
            if (isAdministered == false && canShowRefillButton)
            {
                if (isActive)
                {
                    canDiscontinue = _sigwriterService.HasRxDiscontinueRights();
                    canChangeMedication = rpm.CanChangeMedication();
                    canPrint = (rpm.RelVisitMedication != null);
                }

                if (isDeleted == false)
                {
                    canRefill = true;
                }
            }

            // Select and delete ignore the administered and refill checks. Delete is allowed only
            // while no discontinue reason is recorded.
            if (isDeleted == false)
            {
                canSelect = true;
                canDelete = (rpm.MedicationSIG.DiscontinueReasonUid == Guid.Empty);
            }

            // Drug reference lookup is available when an NDC is stored or a non-zero MEDID exists.
            canShowPdr = (!rpm.MedicationSIG.IsDBNullValue("NDC") || (!rpm.MedicationSIG.IsDBNullValue("FDB_MEDID") && rpm.MedicationSIG.FDB_MEDID != 0));

            #endregion

            var infoButtonData = _rxDrugService.GetInfoButtonData(infoButtonBaseUrl, rpm.MedicationSIG);

            // StopDate uses the fixed MM-dd-yyyy format from rpm.OverallStopDate, while
            // StopDateString uses the short date chosen above.
            var result = new PmlPatientMedication
            {
                CanChanglanleRiation = canChangeMedication,
                CanDelete = canDelete,
                CanDiscontinue = canDiscontinue,
                CanPrint = canPrint,
                CanRefill = canRefill,
                CanSelect = canSelect,
                CanShowPdr = canShowPdr,
                DrugDescription = drugDescr,
                HasStopDate = hasStopDate,
                InfoButtonData = infoButtonData,
                IsActive = isActive,
                IsDeleted = isDeleted,
                IsHighRisk = rpm.MedicationSIG.IsHighRiskDrug,
                IsHazardousDrug = rpm.MedicationSIG.IsHazardousDrug,
                IsMaintenanceDrugPastStopDate = status == MedicationStatus.MaintenPastStopDate,
                IsPatientInput = rpm.IsPatientInput,
                MedName = sb.ToString(),
                ProviderName = ProviderName,
                ProviderId = ProviderUid,
                RelPatientMedication = rpm,
                StopDateString = stopDateString,
                StopDate = rpm.OverallStopDate.ToString("MM-dd-yyyy"),
                Pharamacy = new RxHistoryMedicationDto.PharmacyInfo(rpm.MedicationSIG?.Pharmacy?.Name, rpm.MedicationSIG?.Pharmacy?.Address?.FullAddress, rpm.MedicationSIG?.PharmacyUid),
                Status = rpm.Status,
            };
            return result;
        }

        /// <summary>
        /// Sorts the list in place, builds a sort collection from the filter's criteria, and adds
        /// each record not yet inactive together with its representative record. It then orders the
        /// groups and turns each one into a PmlGroup through ProcessGroup. Without a context, the
        /// collection is built with empty criteria and nothing is preloaded.
        /// </summary>
        public GroupedPatientMedicationList SortGroupFilterPatientMedicationList(ObjectContext objectContext, IEntityObjectList<RelPatientMedication> patientMedicationList, string infoButtonBaseUrl, NeoDate visitDate, Guid filterUid)
        {
            var hxListCompare = new DrugHistoryListSortCompare();
            // The caller's list object itself is reordered. Its count is unchanged.
            patientMedicationList.Sort(hxListCompare);

            PatientMedicationHxSortCollection collection = null;
            if (objectContext != null)
            {
                var pmlSortCriteria = new PatientMedicationHxSortCriteria(filterUid, objectContext);
                collection = new PatientMedicationHxSortCollection(
                    visitDate,
                    pmlSortCriteria.SortGroup0,
                    pmlSortCriteria.SortGroup1,
                    pmlSortCriteria.SortGroup2,
                    pmlSortCriteria.FilterActive,
                    pmlSortCriteria.FilterMaintenance);

                // Drug classes are preloaded before any record is added and unloaded only after
                // every group has been processed.
                collection.PreLoadDrugClass(patientMedicationList);

                if (patientMedicationList.Count > 0)
                {
                    // Hazardous-drug data is preloaded for the first record's patient. The list is
                    // expected to hold one patient's medications.
                    MedicationSIG.PreloadHazardousDrug(patientMedicationList[0].Patient);
                }
            }

            if (collection == null)
            {
                collection = new PatientMedicationHxSortCollection(visitDate, Guid.Empty, Guid.Empty, Guid.Empty, Guid.Empty, Guid.Empty);
            }

            // collapse discontinued drugs with the same description
            string prevDesc = string.Empty;
            int? prevFdbMedId = default;
            RelPatientMedication prevRpm = null;
            bool prevRpmIsActive = false;

            foreach (var rpm in patientMedicationList)
            {
                // Records inactive on or before the visit date are skipped and never reach the
                // collection. Example: InactiveDate equal to the visit date is skipped.
                if (rpm.InactiveDate != null && rpm.InactiveDate <= visitDate)
                    continue;

                // A record without SIG details represents only itself. Setting prevDesc to null
                // and clearing the MEDID means the next inactive record cannot join it.
                if (rpm.MedicationSIG.FirstSIGDetail == null)
                {
                    prevRpm = rpm;
                    prevDesc = null;
                    prevFdbMedId = default;
                    prevRpmIsActive = rpm.IsActiveDrug(visitDate);
                }
                else
                {
                    var desc = DrugHistoryListSortCompare.DrugDescription(rpm.MedicationSIG.FirstSIGDetail);
                    var medId = rpm.MedicationSIG.FDB_MEDID;
                    // When the first detail gives no description or the drug name is blank, the
                    // trimmed full-text SIG is used instead, if present.
                    if (string.IsNullOrEmpty(desc) || rpm.MedicationSIG.IsDBNullValue("DrugName") || rpm.MedicationSIG.DrugName.Trim() == "")
                    {
                        if (!rpm.MedicationSIG.IsDBNullValue("FullTextSIG"))
                        {
                            desc = rpm.MedicationSIG.FullTextSIG.Trim();
                        }
                    }

                    desc += PatientMedicationHxSortItem.AppendMedIDToGroup(medId);

                    var isActive = rpm.IsActiveDrug(visitDate);
                    // Active records always become the new representative. An inactive record
                    // keeps the current representative when its description matches
                    // case-insensitively. Otherwise it starts a new one.
                    if (isActive)
                    {
                        prevDesc = desc;
                        prevFdbMedId = medId;
                        prevRpm = rpm;
                        prevRpmIsActive = rpm.IsActiveDrug(visitDate);
                    }
                    else if (prevDesc == null || !desc.ToUpper().Equals(prevDesc.ToUpper()))
                    {
                        // A differing description with the same non-zero MEDID still keeps the
                        // current representative, so nothing is updated. Example: an active record
                        // with MEDID 10, followed by an inactive record with another description
                        // and MEDID 10, is added with the active one as prevRpm.
                        if (prevFdbMedId.HasValue && prevFdbMedId != 0 && prevFdbMedId == medId)
                        {
                        }
                        else
                        {
                            prevDesc = desc;
                            prevFdbMedId = medId;
                            prevRpm = rpm;
                            prevRpmIsActive = rpm.IsActiveDrug(visitDate);
                        }
                    }
                }
                // Every record that was not skipped is added, paired with its representative and
                // that representative's active state.
                collection.Add(rpm, prevRpmIsActive, prevRpm);
            }

            collection.drugGroup.Sort(new PatientMedicationHxSortGroup());

            var pmlGroup = new GroupedPatientMedicationList
            {
                Groups = new List<PmlGroup>(),
                PrintGroupLabels = collection.PrintGroupLabels,

            };

            // Each group's headers are computed from the previous group's path in sorted order.
            // The first group is compared with an empty path.
            var pmlGroupHeaders_last = "";
            foreach (var group in collection.drugGroup)
            {
                var pmlGroup_n = new PmlGroup
                {
                    Subgroups = new List<PmlSubgroup>(),
                };

                if (collection.PrintGroupLabels)
                {
                    pmlGroup_n.Headers = new List<PmlGroupHeader>();
                    foreach (var item in collection.getPaths(group, pmlGroupHeaders_last))
                    {
                        pmlGroup_n.Headers.Add(new PmlGroupHeader { SortItem = item, });
                    }
                    pmlGroupHeaders_last = group.path;
                }
                // ProcessGroup also sets ParentPath, which MapGroupedPatientMedicationList later
                // splits into header levels.
                ProcessGroup(pmlGroup_n, group, visitDate, infoButtonBaseUrl);
                pmlGroup.Groups.Add(pmlGroup_n);
            }

            collection.UnloadDrugClass();

            return pmlGroup;
        }
    }
}
