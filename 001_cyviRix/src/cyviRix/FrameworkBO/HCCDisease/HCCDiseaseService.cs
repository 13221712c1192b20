/*
 * Builds a patient's HCC disease risk report by splitting the patient's problem diagnosis history
 * into a current-year list and a prior-year list and running each list through the injected
 * calculator. The two results are then merged per ICD-10 code, together with open suspected
 * diagnoses. The report paths go HCCResultReport to HCCResultReportRestricted to
 * HCCResultReportHistory: history rows are loaded through a named fetch and then filtered locally
 * by excluded visits. Both HCCResultReportHistory and HCCDiseaseValueForDisease load the
 * calculator's configuration before calculating. The remaining methods compute one disease's
 * value, record new suspected diagnoses, and mark a suspected diagnosis as denied by a provider.
 */
using AppService.Core.Models.HCCDisease;
using AppService.Core.Models.IMO.ImoProblem.Results;
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Core.Util;
using Neo.Database;
using Neo.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.HCCDisease
{
    /// <summary>
    /// Keeps no per-call data of its own; every public method works against the ObjectContext it is
    /// given and saves only in AddSuspected and DenySuspected.
    /// </summary>
    public class HCCDiseaseService : IHCCDiseaseService
    {
        private readonly IAutoTypeMapper<PatientProblemDiagnosisHistory, DxDto> _dxMapper;
        /// <summary>
        /// Turns an eligible history row into the calculator's input DTO; used by
        /// GetHCCFromPatientProblemDiagnosisHistory.
        /// </summary>
        private readonly IAutoTypeMapper<PatientProblemDiagnosisHistory, HCC_Dto> _ppdhHccMapper;
        /// <summary>
        /// Same role as the history mapper, for diagnoses recorded directly on a visit.
        /// </summary>
        private readonly IAutoTypeMapper<VisitDiagnosis, HCC_Dto> _vdHccMapper;
        private readonly IHCCDiseaseCalculator _hccDiseaseCalculator;
        /// <summary>
        /// Used with the two-argument Map, which fills an already created SuspectedDiagnosis from
        /// an IMO primary diagnosis.
        /// </summary>
        private readonly IAutoTypeMapper<ImoTermDto.ImoDiagnosisDto, SuspectedDiagnosis> _imoDiagnosisMapper;
        /// <summary>
        /// Produces the diagnosis detail shown on suspected report items.
        /// </summary>
        private readonly IAutoTypeMapper<SuspectedDiagnosis, DxDto> _suspectedDxMapper;

        public HCCDiseaseService(
            IAutoTypeMapper<PatientProblemDiagnosisHistory, DxDto> dxMapper,
            IAutoTypeMapper<PatientProblemDiagnosisHistory, HCC_Dto> ppdhHccMapper,
            IAutoTypeMapper<VisitDiagnosis, HCC_Dto> vdHccMapper,
            IHCCDiseaseCalculator hccDiseaseCalculator,
            IAutoTypeMapper<ImoTermDto.ImoDiagnosisDto, SuspectedDiagnosis> imoDiagnosisMapper,
            IAutoTypeMapper<SuspectedDiagnosis, DxDto> suspectedDxMapper)
        {
            _dxMapper = dxMapper;
            _ppdhHccMapper = ppdhHccMapper;
            _vdHccMapper = vdHccMapper;
            _hccDiseaseCalculator = hccDiseaseCalculator;
            _imoDiagnosisMapper = imoDiagnosisMapper;
            _suspectedDxMapper = suspectedDxMapper;
        }

        /// <summary>
        /// Fetches every history row sharing the patient and GroupingUid, sorts them by Sequence
        /// descending and returns the second one, the row just before the newest. For sequences 5,
        /// 4 and 1 it returns the row with sequence 4; a group with a single row yields null.
        /// </summary>
        private PatientProblemDiagnosisHistory HistoryItemsInGroup(PatientProblemDiagnosisHistory ppdh)
        {
            using (new ObjectContextUnloadType(ppdh.Context, new Type[] { typeof(PatientProblemDiagnosisHistory) }))
            {
                FetchSpecification fs = new FetchSpecification(typeof(PatientProblemDiagnosisHistory));
                DynamicQualifier dq = new DynamicQualifier();
                dq.AppendCondition("PatientUid", DynamicQualifier.ComparisonType.Equal, ppdh.PatientUid);
                dq.AppendCondition("GroupingUid", DynamicQualifier.ComparisonType.Equal, ppdh.GroupingUid);
                fs.Qualifier = dq.Qualifer;
                var ppdhs = ppdh.Context.GetObjects<PatientProblemDiagnosisHistory>(fs);
                ppdhs.Sort(new string[] { "Sequence" }, Neo.Core.SortDirection.Descending);
                if (ppdhs != null && ppdhs.Count > 1)
                {
                    return ppdhs[1];
                }
                return null;
            }
        }

        /// <summary>
        /// Runs the IsHCCDxCurrentlyBilled database command for the patient, ICD-10 code and date.
        /// Any scalar that is not a boolean true, including null, is read as not billed.
        /// </summary>
        private bool IsHCCDxCurrentlyBilled(PatientProblemDiagnosisHistory ppdh, DateTime asOfDate)
        {
            DbObjectContextCommand dbCommand = new DbObjectContextCommand("IsHCCDxCurrentlyBilled");
            dbCommand.AddParameter("@patientUid", ppdh.PatientUid);
            dbCommand.AddParameter("@icd10", ppdh.Code10);
            dbCommand.AddParameter("@asOfDate", asOfDate);
            var currentlyBilled = ppdh.Context.ExecuteScalar(dbCommand);
            return ((currentlyBilled != null) && (currentlyBilled is bool) && (bool)currentlyBilled);
        }

        /// <summary>
        /// True only for an open visit that already has a visit diagnosis with the same Code10; a
        /// null or completed visit always gives false.
        /// </summary>
        private bool GetInCurrentVisit(PatientProblemDiagnosisHistory ppdh, Prm.BusinessObject.Visit visit)
        {
            if (visit == null)
            {
                return false;
            }
            if (visit.IsCompleted)
            {
                return false;
            }
            VisitDiagnosis visitDx = visit.VisitDiagnosisVisit.FindFirst("Code10 = {0}", ppdh.Code10);
            if (visitDx != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends one item per suspected diagnosis of the patient that no provider has denied
        /// (DeniedProviderUid is null) and whose code is not already on the open visit.
        /// ContainsSuspected is set as soon as any such suspected row exists, even if every one is
        /// skipped for being in the visit. An empty or null result leaves both the list and the
        /// report untouched.
        /// </summary>
        private void GetSuspected(ObjectContext objectContext, Guid patientId, Prm.BusinessObject.Visit visit, List<HCCResultItemDto> list, HCCDiseaseReportDto report)
        {
            FetchSpecification fs = new FetchSpecification(typeof(SuspectedDiagnosis));
            DynamicQualifier dq = new DynamicQualifier();
            dq.AppendCondition("PatientUid", DynamicQualifier.ComparisonType.Equal, patientId);
            dq.AppendCondition("DeniedProviderUid", DynamicQualifier.ComparisonType.Equal, null);
            fs.Qualifier = dq.Qualifer;

            var suspecteds = objectContext.GetLocalObjects<SuspectedDiagnosis>(fs);
            if (suspecteds is null || suspecteds.Count < 1)
            {
                return;
            }
            report.ContainsSuspected = true;
            foreach (SuspectedDiagnosis suspected in suspecteds)
            {
                if (!AllreadyInVisit(suspected, visit))
                {
                    DxDto dx = _suspectedDxMapper.Map(suspected);
                    HCCResultItemDto item = new HCCResultItemDto()
                    {
                        CategoryName = _hccDiseaseCalculator.HCCModelDescription(suspected.HccModelCatNull.HasValue ? suspected.HccModelCat : 0),
                        IsSuspected = true,
                        SuspectedDiagnosisId = suspected.SuspectedDiagnosisUid,
                        CurrentYear = new HCCResultDetailDto
                        {
                            Value = 0,
                            HccCategoryTotal = 0,
                            HccModelCat = 0,
                            DxDetail = dx,
                            InCurrentVisit = false
                        },
                        ActiveHistory = new HCCResultDetailDto
                        {
                            Value = suspected.HccCommunityFactorsNull.HasValue ? (double)suspected.HccCommunityFactors : 0,
                            HccCategoryTotal = 0,
                            HccModelCat = suspected.HccModelCatNull.HasValue ? suspected.HccModelCat : 0,
                            DxDetail = dx,
                            InCurrentVisit = false,
                        }
                    };

                    // The category name is refined only when the stored community factor is
                    // nonzero; with a zero or missing factor the model description set above is
                    // kept.
                    if (item.ActiveHistory.Value != 0)
                    {
                        item.CategoryName = _hccDiseaseCalculator.GetCategoryName(item.ActiveHistory.HccModelCat, item.CategoryName);
                    }
                    else if (item.CurrentYear.Value != 0)
                    {
                        item.CategoryName = _hccDiseaseCalculator.GetCategoryName(item.CurrentYear.HccModelCat, item.CategoryName);
                    }
                    list.Add(item);
                }
            }
        }

        /// <summary>
        /// Same test as GetInCurrentVisit, applied to a suspected diagnosis; a null suspected item
        /// searches with a null code.
        /// </summary>
        private bool AllreadyInVisit(SuspectedDiagnosis suspectedItem, Prm.BusinessObject.Visit visit)
        {
            if (visit == null)
            {
                return false;
            }
            if (visit.IsCompleted)
            {
                return false;
            }
            VisitDiagnosis visitDx = visit.VisitDiagnosisVisit.FindFirst("Code10 = {0}", suspectedItem?.Code10);
            if (visitDx != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// First runs the named fetch so matching rows are loaded into the context, then queries
        /// the context locally for the patient's rows. Rows whose VisitUid is in
        /// restrictedVisitUids are left out; a null or empty list excludes nothing.
        /// </summary>
        public IEntityObjectList<PatientProblemDiagnosisHistory> LoadPatientProblemDiagnosisHistoryForHCC(ObjectContext objectContext, List<Guid> restrictedVisitUids, Guid patientUid, DateTime? asOfDate)
        {
            IEntityObjectList problemDiagnoses = objectContext.FetchEntityList("LoadPatientProblemDiagnosisHistoryForHCC",
                            true, "@patientUid", patientUid.ToString(),
                            "@asOfDate", asOfDate,
                            "@version", 1);

            // apply restricted visit filter to loaded records to ensure we get all restricted records
            FetchSpecification fs = new FetchSpecification(typeof(PatientProblemDiagnosisHistory));
            // The local query is what applies the visit exclusion, so the stored fetch can return
            // every row and the restricted ones are dropped here.
            DynamicQualifier dq = new DynamicQualifier();
            dq.AppendCondition("PatientUid", DynamicQualifier.ComparisonType.Equal, patientUid);
            if (restrictedVisitUids != null && restrictedVisitUids.Count > 0)
            {
                dq.AppendNotInCondition("VisitUid", restrictedVisitUids.ToArray());
            }
            fs.Qualifier = dq.Qualifer;

            return objectContext.GetLocalObjects<PatientProblemDiagnosisHistory>(fs);
        }

        /// <summary>
        /// Passes Guid.Empty as the visit and DateTime.Now as the as-of date, then returns the
        /// current-year value of the report's disease-total row.
        /// </summary>
        public double CurrentYearHCCDiseaseTotal(ObjectContext objectContext, List<Guid> restrictedVisitUids, Guid patientUid, Guid userId)
        {
            HCCDiseaseReportDto hccReport = HCCResultReportRestricted(objectContext, restrictedVisitUids, patientUid, Guid.Empty, userId, DateTime.Now, false);
          
            return hccReport.HCCDiseaseTotal.CurrentYear.Value;
        }

        /// <summary>
        /// Returns null for rows that are deleted, lack community factors or a model category, or
        /// are patient-entered or problem-list rows; callers treat null as a row that contributes
        /// nothing. Otherwise the mapped DTO is flagged when the code is already on the open visit.
        /// </summary>
        public HCC_Dto GetHCCFromPatientProblemDiagnosisHistory(PatientProblemDiagnosisHistory ppdh, Prm.BusinessObject.Visit visit)
        {
            HCC_Dto dto = null;
            if (!ppdh.IsDelete)
            {
                if (ppdh.HccCommunityFactorsNull.HasValue)
                {
                    if (ppdh.HccModelCatNull.HasValue && !ppdh.IsPatientInput && !ppdh.IsPatientProblem)
                    {
                        dto = _ppdhHccMapper.Map(ppdh);
                        dto.InCurrentVisit = GetInCurrentVisit(ppdh, visit);
                    }
                }
            }
            return dto;
        }

        /// <summary>
        /// Same eligibility test as for history rows, except that there are no patient-input or
        /// problem-list flags and no visit flag is set.
        /// </summary>
        public HCC_Dto GetHCCFromVisitDiagnosis(VisitDiagnosis visitDx)
        {
            HCC_Dto dto = null;
            if (!visitDx.IsDelete)
            {
                if (visitDx.HccCommunityFactorsNull.HasValue)
                {
                    if (visitDx.HccModelCatNull.HasValue)
                    {
                        dto = _vdHccMapper.Map(visitDx);
                    }
                }
            }
            return dto;
        }

        /// <summary>The patient's HCC report as of the visit date, for no particular user (the user's permission and provider flags keep their defaults).</summary>
        public HCCDiseaseReportDto HCCResultReport(ObjectContext objectContext, List<Guid> restrictedVisitUids, Guid patientId, Guid visitId, DateTime visitDate, bool showHccModelCat)
        {
            return HCCResultReportRestricted(objectContext, restrictedVisitUids, patientId, visitId, Guid.Empty, visitDate, showHccModelCat);
        }

        /// <summary>
        /// When the visit exists, its VisitDate replaces asOfDate before loading, so both the fetch
        /// and the year split below work from the visit date.
        /// </summary>
        public HCCDiseaseReportDto HCCResultReportRestricted(ObjectContext objectContext, List<Guid> restrictedVisitUids, Guid patientId, Guid visitId, Guid userId, DateTime asOfDate, bool showHccModelCat)
        {
            Prm.BusinessObject.Visit visit = objectContext.GetObject<Prm.BusinessObject.Visit>(visitId);
            if (visit is not null)
            {
                asOfDate = (DateTime)visit.VisitDate;
            }
            IEntityObjectList<PatientProblemDiagnosisHistory> ppdhList =
                LoadPatientProblemDiagnosisHistoryForHCC(objectContext, restrictedVisitUids, patientId, asOfDate);

            return HCCResultReportHistory(objectContext, ppdhList, patientId, visitId, userId, asOfDate, showHccModelCat);
        }

        /// <summary>
        /// Sorts eligible rows into current-year and prior-year lists, calculates both, and then
        /// builds a disease-total row and one merged item per history row. Suspected items are
        /// added last. The calculator's configuration is loaded here, so this method can be called
        /// directly with a preloaded list.
        /// </summary>
        public HCCDiseaseReportDto HCCResultReportHistory(ObjectContext objectContext, IEntityObjectList<PatientProblemDiagnosisHistory> ppdhList, Guid patientId, Guid visitId, Guid userId, DateTime asOfDate, bool showHccModelCat)
        {            
            HCCDiseaseReportDto report = new HCCDiseaseReportDto();
            report.ShowHccModelCat = showHccModelCat;
            List<HCC_Dto> currentDxsToCalc = new List<HCC_Dto>();
            List<HCC_Dto> historyDxsToCalc = new List<HCC_Dto>();
            // Taken before the visit lookup below; through HCCResultReportRestricted, asOfDate
            // already equals the visit date, so both agree.
            int currentYear = asOfDate.Year;

            // With an empty user id, CanAddSuspected, IsInternalProvider and
            // DenialResponseConfiguration keep their default values.
            if (userId != Guid.Empty)
            {
                // we can use access from one db to the other one, both do have the same db user
                Framework.Interfaces.IDBContext idbContext = new Framework.Context.DBContext(
                    objectContext.DbDataStore.DatabaseServer, 
                    objectContext.DbDataStore.Database);
                // Loads the user's access control and reads the HCC suggestion permission; if no
                // mask is found, CanAddSuspected keeps its default.
                SecurityAccessControlLoader sacLoader = new SecurityAccessControlLoader();
                sacLoader.GetSAC(idbContext, userId, false, true);
                SecurityMask securityMask = sacLoader.GetPermission(SystemGuid.SecurityCanAddHCCSuggestion);
                if (securityMask  != null)
                {
                    report.CanAddSuspected = securityMask.Allow;
                }
                UserPRM user = objectContext.GetObject<UserPRM>(userId);
                if (user is not null)
                {
                    // The Provider is looked up by the same id as the user, so a user counts as an
                    // internal provider only when a Provider object shares that key.
                    Provider provider = objectContext.GetObject<Provider>(userId);
                    if (provider is not null)
                    {
                        report.IsInternalProvider = true;
                        if (provider.HCCDenialResponseConfigurationIdNull.HasValue)
                            report.DenialResponseConfiguration = (int)provider.HCCDenialResponseConfigurationId;
                    }
                }
            }

            // Must run before any CalculateDiseaseHCC call and before GetSuspected, which uses the
            // calculator's model descriptions.
            _hccDiseaseCalculator.LoadHCCDiseaseConfiguration(objectContext);

            Prm.BusinessObject.Visit visit = objectContext.GetObject<Prm.BusinessObject.Visit>(visitId);
            if (visit is not null)
            {
                asOfDate = (DateTime)visit.VisitDate;
            }

            // Rows with no visit, rows active in another year, or rows with no last diagnosis date
            // go straight to the prior-year list. Take a visit row active in the as-of year Y that
            // has a diagnosis date: it enters the current list only if billed as of the date. In
            // its place, the prior-year list gets the previous row of its group, and nothing at
            // all if that row is missing or not eligible.
            foreach (PatientProblemDiagnosisHistory ppdh in ppdhList)
            {
                HCC_Dto dto = GetHCCFromPatientProblemDiagnosisHistory(ppdh, visit);
                if (dto != null)
                {

                    if (ppdh.VisitUid != Guid.Empty)
                    {
                        // we do have only 1 year of HCC data so we copy the most recent 
                        // record to the old year
                        if (ppdh.ActiveDate.Year == asOfDate.Year)
                        {
                            if (ppdh.LastDiagnosisDate != null)
                            {
                                if (IsHCCDxCurrentlyBilled(ppdh, asOfDate))
                                {
                                    currentDxsToCalc.Add(dto);
                                }
                                PatientProblemDiagnosisHistory nextPPDH = HistoryItemsInGroup(ppdh);
                                if (nextPPDH == null)
                                {
                                    continue;
                                }
                                dto = GetHCCFromPatientProblemDiagnosisHistory(nextPPDH, visit);
                                if (dto == null)
                                {
                                    continue;
                                }
                                historyDxsToCalc.Add(dto);
                                continue;
                            }
                        }
                    }
                    historyDxsToCalc.Add(dto);
                }
            }

            // The current list is scored with the as-of year's model and the prior list with the
            // model of the year before.
            HCCDiseaseResult currentYearResult = _hccDiseaseCalculator.CalculateDiseaseHCC(currentDxsToCalc, currentYear);
            HCCDiseaseResult historyYearResult = _hccDiseaseCalculator.CalculateDiseaseHCC(historyDxsToCalc, currentYear - 1);

            List<HCCResultItemDto> ReportItems = new List<HCCResultItemDto>();
            HCCResultItemDto diseasehcctotalitem = new HCCResultItemDto();
            // Finds the first current-year result whose category name contains DISEASE HCC TOTAL
            // (case-insensitive) and pairs it with the matching prior-year total. If none exists,
            // HCCDiseaseTotal keeps its default.
            foreach (var key in currentYearResult.ResultValues.Keys)
            {
                //HCC Item
                HCCResultItemDto item = new HCCResultItemDto()
                {
                    CategoryName = currentYearResult.ResultValues[key].CategoryName,
                    IsSuspected = false,
                    CurrentYear = new HCCResultDetailDto
                    {
                        Value = currentYearResult.ResultValues[key].Value,
                        HccCategoryTotal = currentYearResult.HccCategoryTotal,
                        HccModelCat = currentYearResult.ResultValues[key].HccModelCat,
                        DxDetail = currentYearResult.ResultValues[key].DxDetail,
                        InCurrentVisit = currentYearResult.ResultValues[key].InCurrentVisit
                    }
                };

                if (item.CategoryName.ToUpper().Contains("DISEASE HCC TOTAL"))
                {
                    foreach (var hkey in historyYearResult.ResultValues.Keys)
                    {
                        HCCResultItemDto hitem = new HCCResultItemDto()
                        {
                            CategoryName = historyYearResult.ResultValues[hkey].CategoryName,
                            IsSuspected = false,
                            ActiveHistory = new HCCResultDetailDto
                            {
                                Value = historyYearResult.ResultValues[hkey].Value,
                                HccCategoryTotal = historyYearResult.HccCategoryTotal,
                                HccModelCat = historyYearResult.ResultValues[hkey].HccModelCat,
                                DxDetail = historyYearResult.ResultValues[hkey].DxDetail,
                                InCurrentVisit = historyYearResult.ResultValues[hkey].InCurrentVisit
                            }
                        };
                        if (hitem.CategoryName.ToUpper().Contains("DISEASE HCC TOTAL"))
                        {
                            item.ActiveHistory = hitem.ActiveHistory;
                            break;
                        }
                    }
                    report.HCCDiseaseTotal = item;

                    break;
                }
            }
            // For each history row, the first current-year result and the first prior-year result
            // with the same non-empty Code10 are merged into one item. Two rows sharing a code
            // therefore add two items, and a row matching neither adds nothing.
            foreach (var ppdh in ppdhList)
            {
                HCCResultItemDto currentItemLevel = null;

                foreach (HCCResult setRecord in currentYearResult.ResultValues.Values)
                {
                    if (!string.IsNullOrEmpty(setRecord.DxDetail.Code10) && setRecord.DxDetail.Code10 == ppdh.Code10)
                    {
                        currentItemLevel = new HCCResultItemDto()
                        {
                            CategoryName = setRecord.CategoryName,
                            IsSuspected = false,
                            CurrentYear = new HCCResultDetailDto
                            {
                                Value = setRecord.Value,
                                HccCategoryTotal = currentYearResult.HccCategoryTotal,
                                HccModelCat = setRecord.HccModelCat,
                                DxDetail = setRecord.DxDetail,
                                InCurrentVisit = setRecord.InCurrentVisit
                            },
                            ActiveHistory = new HCCResultDetailDto
                            {
                                Value = 0,
                                HccCategoryTotal = 0,
                                HccModelCat = 0,
                                DxDetail = setRecord.DxDetail,
                                InCurrentVisit = false,
                            }
                        };
                        break;
                    }
                }

                foreach (HCCResult setRecord in historyYearResult.ResultValues.Values)
                {
                    if (!string.IsNullOrEmpty(setRecord.DxDetail.Code10) && setRecord.DxDetail.Code10 == ppdh.Code10)
                    {
                        // The prior-year values replace the zero placeholder, while the item keeps
                        // the current-year category name.
                        if (currentItemLevel != null)
                        {
                            currentItemLevel.ActiveHistory = new HCCResultDetailDto
                            {
                                Value = setRecord.Value,
                                HccCategoryTotal = historyYearResult.HccCategoryTotal,
                                HccModelCat = setRecord.HccModelCat,
                                DxDetail = setRecord.DxDetail,
                                InCurrentVisit = setRecord.InCurrentVisit
                            };
                            break;
                        }
                        // An item found only in the prior year has no CurrentYear yet; the loop
                        // below fills it in.
                        currentItemLevel = new HCCResultItemDto()
                        {
                            CategoryName = setRecord.CategoryName,
                            IsSuspected = false,
                            ActiveHistory = new HCCResultDetailDto
                            {
                                Value = setRecord.Value,
                                HccCategoryTotal = historyYearResult.HccCategoryTotal,
                                HccModelCat = setRecord.HccModelCat,
                                DxDetail = setRecord.DxDetail,
                                InCurrentVisit = setRecord.InCurrentVisit
                            }
                        };
                        break;
                    }
                }
                if (currentItemLevel != null)
                {
                    ReportItems.Add(currentItemLevel);
                }
            }

            // The zero-valued CurrentYear filled in here has no DxDetail, unlike the placeholders
            // built for matched items.
            foreach (var item in ReportItems)
            {
                if (item.CurrentYear == null)
                {
                    item.CurrentYear = new HCCResultDetailDto
                    {
                        Value = 0,
                        HccCategoryTotal = 0,
                        HccModelCat = 0,
                        InCurrentVisit = false,
                    };
                }
            }

            // Suspected items are appended after the scored items, and the same visit is used to
            // skip codes already on an open visit.
            GetSuspected(objectContext, patientId, visit, ReportItems, report);

            // ReportYear follows the as-of date, which is the visit date when the visit exists,
            // while Year, Version and Description come from the current-year calculation.
            report.ReportYear = asOfDate.Year.ToString();
            report.Year = currentYearResult.Year;
            report.Version = currentYearResult.Version;
            report.Description = currentYearResult.Description;
            report.DiseaseResultItem = ReportItems.ToArray();

            return report;
        }

        /// <summary>
        /// For the provider PPDH list, get the HCC value for the given code10
        /// 
        /// Does not use the visit restiction and the list of all active disease for the provider
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="patientUid"></param>
        /// <param name="icd10"></param>
        /// <returns></returns>
        public double HCCDiseaseValueForDisease(ObjectContext objectContext, Guid patientUid, string icd10)
        {
            _hccDiseaseCalculator.LoadHCCDiseaseConfiguration(objectContext);

            // Defaults to today's year; a matching row replaces it with its RecordDateTime year
            // or, if that is null, its ActiveDate year.
            int versionYear = DateTime.Today.Year;
            IEntityObjectList<PatientProblemDiagnosisHistory> ppdhList =
                LoadPatientProblemDiagnosisHistoryForHCC(objectContext, null, patientUid,
                    DateTime.Now);

            // Stays 0 when no eligible row has the code, so the rule looked up becomes HCC0 and
            // the method returns 0 if no such rule exists.
            int ModelCat = 0;
            foreach (PatientProblemDiagnosisHistory ppdh in ppdhList)
            {
                if (ppdh.IsDelete ||
                    ppdh.IsPatientInput ||
                    ppdh.IsPatientProblem)
                {
                    continue;
                }

                // Comparing the nullable values with null skips rows lacking community factors or
                // a model category, as GetHCCFromPatientProblemDiagnosisHistory does.
                if (ppdh.HccCommunityFactorsNull == null)
                {
                    continue;
                }
                if (ppdh.HccModelCatNull == null)
                    continue;

                if (ppdh.Code10 == icd10)
                {
                    ModelCat = ppdh.HccModelCat;
                    versionYear = ppdh.ActiveDate.Year;
                    if (ppdh.RecordDateTime == null)
                    {
                        break;
                    }
                    versionYear = ppdh.RecordDateTime.Value.Year;
                    break;
                }
            }
            // The rule name is the prefix HCC followed by the category number, so category 18
            // looks up HCC18.
            Rule rule = _hccDiseaseCalculator.FindRule("HCC" + ModelCat.ToString());
            if (rule == null)
            {
                return 0;
            }

            List<HCC_Dto> dxsToCalc = new List<HCC_Dto>();
            // Only eligible rows whose category belongs to the rule's method are scored. Passing a
            // null visit leaves every InCurrentVisit flag false.
            foreach (PatientProblemDiagnosisHistory ppdh in ppdhList)
            {
                HCC_Dto dto = GetHCCFromPatientProblemDiagnosisHistory(ppdh, null);
                if (dto != null && HCCDiseaseCalculator.MethodHasCategory(rule.method, dto.Category))
                {
                    dxsToCalc.Add(dto);
                }
            }
            // Scored with the version year chosen above, and only the disease total of that group
            // is returned.
            HCCDiseaseResult r = _hccDiseaseCalculator.CalculateDiseaseHCC(dxsToCalc, versionYear);

            return r.DiseaseHCCTotal;
        }

        /// <summary>
        /// Creates one SuspectedDiagnosis per term, fills it from the term's primary diagnosis, and
        /// saves all of them in one SaveChanges. An empty list still calls SaveChanges, and the
        /// method returns true whenever no exception is thrown.
        /// </summary>
        public bool AddSuspected(ObjectContext objectContext, Guid patientId, Guid userId, IList<ImoTermDto> imoTermDtos)
        {
            foreach (var suspectedDiagnosis in imoTermDtos)
            {
                SuspectedDiagnosis suspected = objectContext.CreateObject<SuspectedDiagnosis>();
                suspected.PatientUid = patientId;
                suspected.CreatedByUid = userId;
                _imoDiagnosisMapper.Map(suspectedDiagnosis.PrimaryDiagnosis, suspected);
            }
            objectContext.SaveChanges();
            return true;
        }

        /// <summary>
        /// Returns false without saving if the patient, the provider (looked up by the user id) or
        /// the suspected diagnosis cannot be found.
        /// </summary>
        public bool DenySuspected(ObjectContext objectContext, Guid patientId, Guid userId, HCCSuspectedDeniedReasonDto deniedReasonDto)
        {
            Patient patient = objectContext.GetObject<Patient>(patientId);
            Provider provider = objectContext.GetObject<Provider>(userId);
            SuspectedDiagnosis suspected = objectContext.GetObject<SuspectedDiagnosis>(deniedReasonDto.SuspectedDiagnosisId);

            if (patient is null || provider is null || suspected is null)
            {
                return false;
            }
            // Setting DeniedProviderUid is what removes the row from GetSuspected, which only
            // reads rows where it is null; DeniedDate is stored in UTC.
            suspected.DeniedProviderUid = provider.PersonUid;
            suspected.DeniedReason = deniedReasonDto.DeniedReason;
            suspected.DeniedDate = DateTime.UtcNow;
            objectContext.SaveChanges();
            return true;
        }
    }
}
