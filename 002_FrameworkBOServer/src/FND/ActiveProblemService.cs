/*
 * Serves a patient's active problem list for a visit. It reads the patient's current problem and
 * diagnosis history rows and maps each one to an ActiveProblemItemDto. In FND mode it also adds
 * the visit's current and earlier assessment and plan text, the persistent problem story and the
 * diagnosis tile to each item. GetContent and GetImoIplContent both build on GetPPDHList; the
 * second also checks licensing through GoodLicense and SetImoIplStatus, calls the IMO IPL service
 * for categories and cleanup lists, and merges the replies back onto the items. The write methods
 * (delete, edit, resolve, cleanup, add, replace) work through a ProblemDiagnosisUtility built for
 * the patient, visit and as-of date, which is the visit's date when the visit exists and today
 * otherwise, and they persist through objectContext.SaveChanges with an audit string built from
 * the visit.
 */
#pragma warning disable 1574

using AppService.Caching.InMemory;
using AppService.Core.Models;
using AppService.Core.Models.FND;
using AppService.Core.Models.FND.ActiveProblem;
using AppService.Core.Models.FND.DST;
using AppService.Core.Models.FNC;
using AppService.Core.Models.HCCDisease;
using AppService.Core.Models.IMO.ImoProblem.Results;
using AppService.Core.Models.Lists;
using AppService.Core.Models.Users;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces;
using FrameworkBO.Server.Interfaces.IMO;
using FrameworkBO.Server.Interfaces.UserSettings;
using cyviRix.Framework;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO;
using cyviRix.FrameworkBO.FND;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using cyviRix.Prm.BusinessObject.NonEntityObjects.ProblemDiagnosis;
using Microsoft.Extensions.Caching.Memory;
using Neo.Core;
using Neo.Core.Util;
using Neo.Extensions;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

#pragma warning restore 1574

namespace FrameworkBO.Server.FND
{
    /// <summary>
    /// Apart from the injected services and the cache key prefix, the class keeps no state; every
    /// call receives its ObjectContext and settings repository from the caller, so nothing here
    /// ties an instance to one patient or visit.
    /// </summary>
    public class ActiveProblemService : FrameworkBO.Server.Interfaces.FND.IActiveProblemService
    {
        /// <summary>
        /// Prefix written into the notes of the old row when ReplaceDiagnosis resolves it; it is
        /// public, so text written with it can be recognised outside this class.
        /// </summary>
        public const string ReplacementNoteText = "Diagnosis replaced in FND";
        /// <summary>
        /// Failure message returned by DeleteActiveProblem and ImoIplCleanup when
        /// PerformDeleteProblem reports that a reason is required but the given reason reduces to
        /// empty text.
        /// </summary>
        private const string MissingReasonForDelete = "Reason For Delete cannot be empty; it is required.";
        #region Constructor

        /// <summary>
        /// Maps a history row to the item DTO; every method that returns or attaches a problem row
        /// goes through it.
        /// </summary>
        private readonly IAutoTypeMapper<PatientProblemDiagnosisHistory, ActiveProblemItemDto> _activeProblemItemMapper;
        /// <summary>
        /// Adds diagnoses to the visit and removes them from it, in AddDxs and
        /// PerformDeleteProblem.
        /// </summary>
        private readonly INoteBusinessObjectServer _nbos;
        /// <summary>
        /// Supplies the current persistent note of a grouping and its complete history, used for
        /// the problem story and when copying stories in CopyProblemStoryPlan.
        /// </summary>
        private readonly IPersistentNoteService _persistentNoteService;
        /// <summary>
        /// Produces the HCC report whose totals GetContent and GetImoIplContent copy onto their
        /// results.
        /// </summary>
        private readonly IHCCDiseaseService _hccDiseaseService;
        /// <summary>
        /// Used only for the range test in GetDxTileConfigurationId.
        /// </summary>
        private readonly IDiagnosisValidator _diagnosisValidator;
        /// <summary>
        /// Called twice by GetImoIplContent, once to categorize and once in cleanup mode, with the
        /// same loaded rows.
        /// </summary>
        private readonly IImoIplService _imoIplService;
        /// <summary>
        /// Backs the short-lived per-user cache in GetHCCCategoryValue.
        /// </summary>
        private readonly IDralanoCache _dralanoCache;
        /// <summary>
        /// Maps the replacement's primary IMO diagnosis to the DxDto that ReplaceDiagnosis adds.
        /// </summary>
        private readonly IAutoTypeMapper<ImoTermDto.ImoDiagnosisDto, DxDto> _dxMapper;

        public ActiveProblemService(
            IAutoTypeMapper<PatientProblemDiagnosisHistory, ActiveProblemItemDto> activeProblemItemMapper,
            INoteBusinessObjectServer nbos,
            IPersistentNoteService persistentNoteService,
            IHCCDiseaseService hccDiseaseService,
            IDiagnosisValidator diagnosisValidator,
            IHCCDiseaseCalculator hccDiseaseCalculator,
            IImoIplService imoIplService,
            IDralanoCache dralanoCache,
            IAutoTypeMapper<ImoTermDto.ImoDiagnosisDto, DxDto> dxMapper)
        {
            _activeProblemItemMapper = activeProblemItemMapper;
            _nbos = nbos;
            _persistentNoteService = persistentNoteService;
            _hccDiseaseService = hccDiseaseService;
            _diagnosisValidator = diagnosisValidator;
            _imoIplService = imoIplService;
            _dralanoCache = dralanoCache;
            _dxMapper = dxMapper;
        }
        #endregion


        #region Helpers

        /// <summary>
        /// Prefix of the per-user cache key in GetHCCCategoryValue; for user id g the key is this
        /// prefix followed by g.ToString().
        /// </summary>
        private string CacheKeyBase = "HCCCategoryValue_";
        /// <summary>
        /// Fixed six-column layout used by GetContent, in the display order Name, Related, Onset,
        /// Resolved, Status, Details; unlike GetUserColumnSetting it ignores any layout stored for
        /// the user.
        /// </summary>
        private List<ColumnItemDto<ActiveProblemColumns>> DefaultColumnOption()
        {
            var colList = new List<ColumnItemDto<ActiveProblemColumns>>();
            var columnNames = new List<ActiveProblemColumns>
            {
                ActiveProblemColumns.Name,
                ActiveProblemColumns.Related,
                ActiveProblemColumns.Onset,
                ActiveProblemColumns.Resolved,
                ActiveProblemColumns.Status,
                ActiveProblemColumns.Details
            };
            columnNames.ForEach(x => colList.Add(new ColumnItemDto<ActiveProblemColumns>
            {
                ColumnName = x
            }));
            return colList;
        }

        /// <summary>
        /// An empty filterId yields a new default filter, narrowed to active rows when the request
        /// is for FND; any other id loads that saved filter through the context, and the FND
        /// narrowing is then not applied.
        /// </summary>
        private PatientMedicalHxFilterCriteria GetFilterCriteria(ObjectContext objectContext, Guid filterId, GetProblemImoIplOptionsDto optionsDto)
        {
            PatientMedicalHxFilterCriteria problemDiagnosisFilter = null;
            if (filterId == Guid.Empty)
            {
                problemDiagnosisFilter = new PatientMedicalHxFilterCriteria();
                problemDiagnosisFilter.SetAsDefaultFilter();
                if (optionsDto.InFND)
                {
                    // In FND only show active problems; inactive is grayed out.
                    problemDiagnosisFilter.ShowOnlyActive = true;
                }
            }
            else
            {
                problemDiagnosisFilter = new PatientMedicalHxFilterCriteria(filterId, objectContext);
            }
            return problemDiagnosisFilter;
        }

        /// <summary>
        /// Returns the first visit diagnosis whose Code10 equals code10 by exact, case-sensitive
        /// string equality, or null; the three-argument overload further down ignores case and can
        /// also match on Code9.
        /// </summary>
        private VisitDiagnosis FindVisitDx(string code10, Visit visit)
        {
            VisitDiagnosis vDiag = null;
            foreach (var vd in visit.VisitDiagnosisVisit)
            {
                if (vd.Code10 == code10)
                {
                    vDiag = vd;
                    break;
                }
            }
            return vDiag;
        }

        /// <summary>
        /// Converts plain notes to HTML for display. Null or empty input returns null, and any
        /// exception from the converter is swallowed, so the caller also receives null and the
        /// field it assigns stays null.
        /// </summary>
        private string PlainToHTML(string text)
        {
            string retVal = null;
            if (string.IsNullOrEmpty(text))
            {
                return retVal;
            }
            try
            {
                retVal = StringConverts.ConvertTextToHtml(text);
            }
            catch { } //eating the exception since we cant raise it
            return retVal;
        }

        /// <summary>
        /// Builds a dynamic qualifier for the same patient's other visits dated on or before this
        /// visit, optionally narrowed to one rendering provider and one note type, and returns all
        /// matches newest first; callers treat index 0 as the most recent. Passing Guid.Empty for
        /// renderingProviderUid or clinicalNoteTypeUid drops that condition, so an empty id never
        /// matches against an empty value.
        /// </summary>
        private IEntityObjectList<Visit> GetMostRecentPreviousVisit(
            ObjectContext objectContext,
            Visit visit,
            List<Guid> restrictedVisitUids,
            Guid renderingProviderUid,
            Guid clinicalNoteTypeUid,
            int fetchLimit = 1)
        {
            var visitBof = new VisitFactory(objectContext);
            var fs = new FetchSpecification(visitBof.EntityMap);
            var qualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            qualifier.AppendCondition("PatientUid", visit.PatientUid);
            if (renderingProviderUid != Guid.Empty)
            {
                qualifier.AppendCondition("RenderingProviderUid", renderingProviderUid);
            }

            // Keeps visits whose type is null or differs from each listed excluded type, as built
            // by the nested Or/And groups.
            qualifier.BeginGroupCondition(Neo.Core.Qualifiers.DynamicQualifier.ConjunctorType.Or);
            {
                qualifier.AppendCondition("VisitTypeUid", null);
                qualifier.BeginGroupCondition(Neo.Core.Qualifiers.DynamicQualifier.ConjunctorType.And);
                qualifier.AppendCondition("VisitTypeUid", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.NotEqual,
                    cyviRix.Prm.BusinessObject.SystemGuid.VisitType_StrikeOut);
                qualifier.AppendCondition("VisitTypeUid", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.NotEqual,
                    cyviRix.Prm.BusinessObject.SystemGuid.VisitType_Private);
                qualifier.AppendCondition("VisitTypeUid", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.NotEqual,
                    cyviRix.Prm.BusinessObject.SystemGuid.VisitType_Lab);
                qualifier.AppendCondition("VisitTypeUid", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.NotEqual,
                    cyviRix.Prm.BusinessObject.SystemGuid.VisitType_Refill);
                qualifier.EndGroupCondition();
            }
            qualifier.EndGroupCondition();
            // A given note type restricts the search to that type alone, and then the
            // excluded-type group below is not added.
            if (clinicalNoteTypeUid != Guid.Empty)
            {
                qualifier.AppendCondition("ClinicalNoteTypeUid", clinicalNoteTypeUid);
            }
            // Without a specific note type, visits of the listed note types are left out by the AND
            // group of not-equal conditions.
            if (clinicalNoteTypeUid == Guid.Empty)
            {
                qualifier.BeginGroupCondition(Neo.Core.Qualifiers.DynamicQualifier.ConjunctorType.And);
                qualifier.AppendCondition("ClinicalNoteTypeUid", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.NotEqual,
                    cyviRix.Prm.BusinessObject.SystemGuid.ClinicalNoteType_Order);
                qualifier.AppendCondition("ClinicalNoteTypeUid", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.NotEqual,
                    cyviRix.Prm.BusinessObject.SystemGuid.ClinicalNoteType_General);
                qualifier.AppendCondition("ClinicalNoteTypeUid", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.NotEqual,
                    cyviRix.Prm.BusinessObject.SystemGuid.ClinicalNoteType_GeneralCC);
                qualifier.EndGroupCondition();
            }
            // The current visit is left out by its id, while the date test is inclusive, so
            // another visit of the same patient on the same day still counts as a previous visit.
            qualifier.AppendCondition("VisitUid", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.NotEqual,
                visit.VisitUid);
            qualifier.AppendCondition("VisitDate", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.LesserThanEquals,
                visit.VisitDate);

            // Restricted visits are removed from the candidates only when the list has entries; a
            // null or empty list adds no NOT IN clause.
            if (restrictedVisitUids != null && restrictedVisitUids.Count > 0)
            {
                qualifier.AppendNotInCondition("VisitUid", restrictedVisitUids.ToArray());
            }

            fs.Qualifier = qualifier.Qualifer;

            // Descending date order is what makes index 0 and FirstOrDefault the most recent visit
            // in the callers; visits sharing a date have no further sort key, so their relative
            // order is whatever the fetch returns.
            var sortOrders = new List<PropertyComparer>();
            sortOrders.Add(new PropertyComparer("VisitDate", SortDirection.Descending));

            fs.SortOrderings = sortOrders.ToArray();
            var visits = visitBof.Find(fs);
            return visits;
        }

        /// <summary>
        /// Fills three read-only views of earlier documentation for one diagnosis. They come from
        /// the newest prior visit of any provider (PreviousAssessment and PreviousDxPlan), the
        /// newest prior visit of this visit's rendering provider (the CurrentUserPrevious pair) and
        /// the newest prior visit with the same note type (PreviousDxPlanSameNoteType). Dates and
        /// ReadOnly are set whenever such a visit exists; Pk and text are set only when that visit
        /// also has a diagnosis with the same Code10.
        /// </summary>
        private void PopulatePreviousData(ObjectContext objectContext, Visit visit, List<Guid> restrictedVisitUids, string code10,
            ActiveProblemItemDto detail, int fetchLimit = 1)
        {
            var visits = GetMostRecentPreviousVisit(objectContext,
                visit,
                restrictedVisitUids,
                Guid.Empty,
                Guid.Empty, fetchLimit);

            if (visits.Count > 0)
            {
                Visit visitToUse = null;
                if (detail.LastDiagnosisDate.HasValue)
                {
                    // first try to find an earlier most recent visit that has the dx - it might not be the most recent one for the user/noteType,
                    // but we want the visit history that's before the last use of the dx, and only fall back to the most recent visit for the user/notetype.
                    visitToUse = visits.Where(v => v.VisitDate <= detail.LastDiagnosisDate.Value).FirstOrDefault();
                }
                if (visitToUse == null)
                {
                    visitToUse = visits.FirstOrDefault();
                }

                // Dates and ReadOnly are set before the diagnosis lookup, so the chosen visit's
                // date shows even when that visit lacks this diagnosis and the text stays empty.
                detail.PreviousAssessment.VisitDate = visitToUse.VisitDate;
                detail.PreviousDxPlan.VisitDate = visitToUse.VisitDate;

                detail.PreviousAssessment.ReadOnly = true;
                detail.PreviousDxPlan.ReadOnly = true;

                var vdx = FindVisitDx(code10, visitToUse);

                if (vdx != null)
                {
                    detail.PreviousAssessment.Pk = vdx.VisitDiagnosisUid;
                    detail.PreviousDxPlan.Pk = vdx.VisitDiagnosisUid;
                    // HTML notes take precedence over plain notes; the plain text is converted so
                    // both paths give HTML to the view.
                    if (!string.IsNullOrEmpty(vdx.NotesHTML))
                    {
                        detail.PreviousAssessment.Text = StringConverts.BodyOnly(vdx.NotesHTML);
                    }
                    else
                    {
                        detail.PreviousAssessment.Text =
                            PlainToHTML(vdx.Notes);
                    }

                    // The plan is read from DxPlanHTML only, with no plain-text fallback.
                    detail.PreviousDxPlan.Text =
                        StringConverts.BodyOnly(vdx.DxPlanHTML);
                }
            }

            // The second lookup uses the visit's rendering provider and takes the newest match
            // outright, without the LastDiagnosisDate preference above. When the visit has no
            // rendering provider, Guid.Empty drops that condition and this lookup repeats the
            // any-provider search.
            var visitsRenderingProvider = GetMostRecentPreviousVisit(objectContext,
                visit,
                restrictedVisitUids,
                visit.RenderingProviderUid,
                Guid.Empty);

            if (visitsRenderingProvider.Count > 0)
            {
                detail.CurrentUserPreviousAssessment.VisitDate = visitsRenderingProvider[0].VisitDate;
                detail.CurrentUserPreviousDxPlan.VisitDate = visitsRenderingProvider[0].VisitDate;

                detail.CurrentUserPreviousAssessment.ReadOnly = true;
                detail.CurrentUserPreviousDxPlan.ReadOnly = true;

                var rendVD = FindVisitDx(code10, visitsRenderingProvider[0]);

                if (rendVD != null)
                {
                    detail.CurrentUserPreviousAssessment.Pk = rendVD.VisitDiagnosisUid;
                    detail.CurrentUserPreviousDxPlan.Pk = rendVD.VisitDiagnosisUid;
                    if (!string.IsNullOrEmpty(rendVD.NotesHTML))
                    {
                        detail.CurrentUserPreviousAssessment.Text = StringConverts.BodyOnly(rendVD.NotesHTML);
                    }
                    else
                    {
                        detail.CurrentUserPreviousAssessment.Text=
                            PlainToHTML(rendVD.Notes);
                    }
                    detail.CurrentUserPreviousDxPlan.Text =
                            StringConverts.BodyOnly(rendVD.DxPlanHTML);
                }
            }
            // This needs to be different since a note of the same note type will have already
            // been covered in the previous assessment and current user previous assessment above
            detail.PreviousDxPlanSameNoteType = GetPreviousDxPlanSameNoteType(
                objectContext,
                visit,
                restrictedVisitUids,
                code10);
        }

        /// <summary>
        /// Returns the plan from the newest prior visit with this visit's note type. A DTO is
        /// returned even when no such visit exists, and it gains Pk, Text and the "samenote" macro
        /// only when that visit has a diagnosis with the same Code10. Unlike the two lookups above,
        /// it also records the VisitId.
        /// </summary>
        private DstDxTextDto GetPreviousDxPlanSameNoteType(ObjectContext objectContext,
            Visit visit,
            List<Guid> restrictedVisitUids,
            string code10)
        {
            var retVal = new DstDxTextDto();
            var visitSameNoteTypeAsCurrent = GetMostRecentPreviousVisit(objectContext,
                visit,
                restrictedVisitUids,
                System.Guid.Empty,
                visit.ClinicalNoteTypeUid);

            if (visitSameNoteTypeAsCurrent.Count > 0)
            {
                retVal.VisitDate = visitSameNoteTypeAsCurrent[0].VisitDate;
                retVal.ReadOnly = true;
                retVal.VisitId = visitSameNoteTypeAsCurrent[0].VisitUid;
                var existingVisitDiagnosis = FindVisitDx(code10, visitSameNoteTypeAsCurrent[0]);
                if (existingVisitDiagnosis != null)
                {
                    retVal.Pk = existingVisitDiagnosis.VisitDiagnosisUid;
                    retVal.Text = StringConverts.BodyOnly(existingVisitDiagnosis.DxPlanHTML);
                    retVal.OptionalMacros.Add("samenote");
                }
            }
            return retVal;
        }

        /// <summary>
        /// Picks the diagnosis tile for an ICD-10 code. The result is the default tile unless the
        /// code is non-empty and some listed tile's Range contains it; then the first such tile, in
        /// the order the context returns them, wins. Example: with configurations A and B whose
        /// ranges both cover the code, A is returned. With a null or empty dstConfigIds no query
        /// runs at all.
        /// </summary>
        private Guid GetDxTileConfigurationId(ObjectContext objectContext, string icd10Code, IEnumerable<Guid> dstConfigIds)
        {
            var dxTileId = SystemGuid.FndDefaultDxTileUid;
            List<Guid> diagnosisTileIds = dstConfigIds != null ? dstConfigIds.ToList() : null;
            if (!string.IsNullOrEmpty(icd10Code) && diagnosisTileIds != null && diagnosisTileIds.Any())
            {
                FetchSpecification fs = new FetchSpecification(typeof(ListDxTileConfiguration));
                var qualifier = new Neo.Core.Qualifiers.DynamicQualifier();
                qualifier.AppendInCondition("DxTileConfigurationUid", diagnosisTileIds);
                fs.Qualifier = qualifier.Qualifer;
                // note: because the Range example is comma separated like L98.2,L98.4,L98.6-L98.9
                // this might not fit well in an sql call
                var dxTileConfigs = objectContext.GetObjects<ListDxTileConfiguration>(fs);
                foreach (var dxTileConfig in dxTileConfigs)
                {
                    // The range text is tested in memory by the validator for each configuration
                    // in turn, as the note above explains.
                    if (_diagnosisValidator.IsDiagnosisCodeInRange(dxTileConfig.Range, icd10Code))
                    {
                        dxTileId = dxTileConfig.DxTileConfigurationUid;
                        break;
                    }
                }
            }
            return dxTileId;
        }

        /// <summary>
        /// Decides whether the IMO IPL features may be shown and how many trial days remain.
        /// Nothing is allowed unless the IMO IPL integration partner row exists and is active. With
        /// either of the first two license codes, the chosen provider's id must appear in the
        /// partner's AdditionalOutboundXML and the result is (true, 0). Otherwise, with the third
        /// code, a future usage end date gives (true, days left).
        /// </summary>
        private (bool possiblePresent, int daysLeft) GoodLicense(ObjectContext objectContext, CurrentUser user, IPrmCurrentUserSettingsRepository userSettingsRepo, Visit visit, Guid providerId)
        {
            var retVal = 0;
            var ipl = objectContext.GetObject<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerIMOIPLUid);
            if (ipl != null && (ipl.Inactive == false))
            {
                if (userSettingsRepo.GetLicenseCount("540076") > 0 ||
                    userSettingsRepo.GetLicenseCount("540086") > 0)
                {
                    // Provider precedence: the visit's rendering provider, then the visit's
                    // provider, then providerId, then the current user. A visit, when present,
                    // overrides providerId entirely, even if the visit has neither provider set.
                    Guid useProvider = providerId;
                    if (useProvider == Guid.Empty)
                    {
                        useProvider = user.UserId;
                    }
                    if (visit != null)
                    {
                        useProvider = visit.RenderingProviderUid;
                        if (useProvider == Guid.Empty)
                        {
                            useProvider = visit.ProviderUid;
                        }
                    }
                    // The provider must be listed in the integration partner settings.
                    if (!string.IsNullOrEmpty(ipl.AdditionalOutboundXML)
                        && ipl.AdditionalOutboundXML.ToLower().Contains(useProvider.ToString().ToLower()))
                    {
                        return (true, 0);
                    }
                }
                else if (userSettingsRepo.GetLicenseCount("540087") > 0)
                {
                    var endDate = userSettingsRepo.GetUsageEndDate("540087");
                    // DateTime.MinValue stands for no stored end date, and then no trial days are
                    // granted.
                    if (endDate > DateTime.MinValue)
                    {
                        // Example: an end date 12 days after today gives Days 12 and (true, 12);
                        // an end date of today gives 0, which falls through to (false, 0).
                        // TimeSpan.Days counts whole days only.
                        var interval = endDate - DateTime.Today;
                        if (interval.Days > 0)
                        {
                            retVal = interval.Days;
                        }
                        if (retVal > 0)
                        {
                            return (true, retVal);
                        }
                    }
                }
            }
            return (false, 0);
        }

        /// <summary>
        /// Writes the IMO IPL status block onto dto and returns whether the license allows the
        /// feature; GetImoIplContent uses that value to decide whether to call the IMO IPL service
        /// at all. The categorized checkbox comes from the stored user preference. When no
        /// preference is stored it falls back to true, or to the chosen saved filter's
        /// CheckCategorizedBox when a filter id is given.
        /// </summary>
        private bool SetImoIplStatus(ObjectContext objectContext, CurrentUser user, IPrmCurrentUserSettingsRepository userSettingsRepo, ActiveProblemImoIplDto dto, Visit visit, GetProblemImoIplOptionsDto optionsDto)
        {
            var defaultCheckBoxState = true;
            if (optionsDto.FilterId != Guid.Empty)
            {
                var baseFilter = GetFilterCriteria(objectContext, optionsDto.FilterId, optionsDto);
                defaultCheckBoxState = baseFilter.CheckCategorizedBox;
            }

            var (possiblePresent, daysLeft) = GoodLicense(objectContext, user, userSettingsRepo, visit, optionsDto.ProviderId);
            if (possiblePresent)
            {
                var isImoIplCategorizedChecked = userSettingsRepo.GetSetting(SettingType.PreferenceSettingBO, "IsImoIplCategorizedChecked", defaultCheckBoxState);
                dto.ActiveProblemImoIplStatus = new ActiveProblemImoIplStatusDto
                {
                    IsCategorizedChecked = isImoIplCategorizedChecked,
                    ShowCategorizedCheckBox = possiblePresent,
                    DaysLeftFreeTrial = daysLeft,
                    EnabledCategorizedCheckBox = true
                };
                
                return true;
            }
            else
            {
                // Without a license the checkbox is hidden, disabled and unchecked and the banner
                // flag is cleared here; GetImoIplContent later recomputes ShowCleanupBanner from
                // the cleanup lists, which then stay empty.
                dto.ShowCleanupBanner = false;
                dto.ActiveProblemImoIplStatus = new ActiveProblemImoIplStatusDto
                {
                    IsCategorizedChecked = false,
                    ShowCategorizedCheckBox = false,
                    EnabledCategorizedCheckBox = false
                };
                return false;
            }
        }

        /// <summary>
        /// Reads the user's column layout from the ProblemDiagnosisHistory node of the settings
        /// XML. Each FindColumn element with visible "true" in any case and a known name adds one
        /// column, in document order. Unknown names are skipped, a repeated name is added twice,
        /// and a missing node gives an empty array rather than the default layout. Example: Status
        /// visible "TRUE", notes visible "false", Onset visible "true" yield [Status, Onset].
        /// </summary>
        private ColumnItemDto<ActiveProblemColumns>[] GetUserColumnSetting(CurrentUser user,
            IPrmCurrentUserSettingsRepository userSettingsRepo)
        {
            var colList = new List<ColumnItemDto<ActiveProblemColumns>>();
            var columnNames = new List<ActiveProblemColumns>();
            var problemDiagnosisHistoryNode = userSettingsRepo.Xml.SelectSingleNode("//SpreadSheet/ProblemDiagnosisHistory") as XmlNode;
            if (problemDiagnosisHistoryNode != null)
            {
                // The XmlNode is parsed again as an XElement so LINQ to XML can walk its child
                // elements.
                XElement pdhEle = XElement.Parse(problemDiagnosisHistoryNode.OuterXml);
                if (pdhEle != null)
                {
                    foreach (var columnEle in pdhEle.Elements("FindColumn"))
                    {
                        var name = cyviRix.Framework.Xml.XUtil.GetAttributeValue(columnEle, "name");
                        var visible = cyviRix.Framework.Xml.XUtil.GetAttributeValue(columnEle, "visible");
                        if (!string.IsNullOrEmpty(visible)
                            && !string.IsNullOrEmpty(name)
                            && visible.ToLower() == "true")
                        {
                            // Names are matched in lower case, and some differ from the enum
                            // member, e.g. "recordeddate" maps to UseableRecordedDate and
                            // "hcccategory" maps to HCC_Category.
                            switch (name.ToLower())
                            {
                                case "name":
                                    columnNames.Add(ActiveProblemColumns.Name);
                                    break;
                                case "related":
                                    columnNames.Add(ActiveProblemColumns.Related);
                                    break;
                                case "onset":
                                    columnNames.Add(ActiveProblemColumns.Onset);
                                    break;
                                case "resolved":
                                    columnNames.Add(ActiveProblemColumns.Resolved);
                                    break;
                                case "status":
                                    columnNames.Add(ActiveProblemColumns.Status);
                                    break;
                                case "provider":
                                    columnNames.Add(ActiveProblemColumns.Provider);
                                    break;
                                case "notes":
                                    columnNames.Add(ActiveProblemColumns.Notes);
                                    break;
                                case "lastdiagnosisdate":
                                    columnNames.Add(ActiveProblemColumns.LastDiagnosisDate);
                                    break;
                                case "hcc112":
                                    columnNames.Add(ActiveProblemColumns.HCC112);
                                    break;
                                case "hcccategory":
                                    columnNames.Add(ActiveProblemColumns.HCC_Category);
                                    break;
                                case "dsmaxis":
                                    columnNames.Add(ActiveProblemColumns.DSM_Axis);
                                    break;
                                case "diagnosistype":
                                    columnNames.Add(ActiveProblemColumns.DiagnosisType);
                                    break;
                                case "recordeddate":
                                    columnNames.Add(ActiveProblemColumns.UseableRecordedDate);
                                    break;
                                case "history":
                                    columnNames.Add(ActiveProblemColumns.History);
                                    break;
                                case "delete":
                                    columnNames.Add(ActiveProblemColumns.Delete);
                                    break;
                                case "infobutton":
                                    columnNames.Add(ActiveProblemColumns.InfoButton);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    columnNames.ForEach(x => colList.Add(new ColumnItemDto<ActiveProblemColumns>
                    {
                        ColumnName = x
                    }));
                }
            }
            return colList.ToArray();
        }
        #endregion

        /// <summary>
        /// Shared loader for both content methods. It fetches the current history rows through the
        /// filter at the as-of date and maps each to an item with its occurrence count,
        /// related-visit flag and delete-reason flag. With optionsDto.InFND it also adds the tile
        /// id, the problem story, the current visit's assessment and plan, and the earlier-visit
        /// data. The raw rows are returned with the items, in the same order, so IMO IPL code can
        /// match rows by id.
        /// </summary>
        public (List<ActiveProblemItemDto> items, IEntityObjectList<PatientProblemDiagnosisHistory> ppdhList) GetPPDHList(
            ProblemDiagnosisUtility pdhu, ObjectContext objectContext, Guid patientId, Guid visitId, List<Guid> restrictedVisitUids, GetProblemImoIplOptionsDto optionsDto)
        {
            NeoDate asOfDate = NeoDate.Today;
            // Without a visit the list is taken as of today and all visit-based enrichment below
            // is skipped.
            Visit visit = objectContext.GetObject<Visit>(visitId);
            if (visit != null)
            {
                asOfDate = visit.VisitDate;
            }

            var problemDiagnosisFilter = GetFilterCriteria(objectContext, optionsDto.FilterId, optionsDto);

            var ppdhList = pdhu.GetCurrentListWithFilter(problemDiagnosisFilter, asOfDate);

            if (optionsDto.InFND)
            {
                // Loads the patient's persistent note data through the named query once, before
                // the per-row CurrentPersistentNote calls in the loop.
                objectContext.GetObjects("LoadActiveProblemPersistentNoteData",
                    new object[]
                    {
                        "@patientUid",
                        patientId.ToString()
                    });
            }

            List<ActiveProblemItemDto> items = new List<ActiveProblemItemDto>();
            // The loop runs inside an ObjectContextUnloadType scope over Visit and VisitDiagnosis,
            // which is disposed when the loop ends.
            using (new ObjectContextUnloadType(objectContext, new[] { typeof(Visit), typeof(VisitDiagnosis) }))
            {
                // Starts at 1 and grows only for rows that reach PopulatePreviousData, where it is
                // passed as the fetchLimit argument.
                int count = 1;
                foreach (var ppdh in ppdhList)
                {
                    ActiveProblemItemDto detail = _activeProblemItemMapper.Map(ppdh);

                    detail.OccurrenceCount = pdhu.HistoryCount(ppdh, asOfDate);
                    // A row counts as having related visits only when it is a patient problem with
                    // at least one linked visit diagnosis.
                    detail.RelatedVisitPresent = ppdh.IsPatientProblem && ppdh.VisitDiagnosisPatientProblemDiagnosisHistory.Count > 0;

                    if (optionsDto.InFND)
                    {
                        // Tile ids are chosen per row from the row's Code10, so each row can land
                        // on a different tile.
                        detail.DxTileConfigurationId = GetDxTileConfigurationId(objectContext, ppdh.Code10, optionsDto.DstConfigIds);

                        PatientPersistentNoteHistory persistentNote =
                            _persistentNoteService.CurrentPersistentNote(objectContext,
                            patientId,
                            ppdh.GroupingUid,
                            Guid.Empty,
                            asOfDate);

                        if (persistentNote != null)
                        {
                            detail.ProblemStory = StringConverts.BodyOnly(persistentNote.NotesHTML);
                        }
                    }

                    // A row the utility will not let be modified needs a reason when deleted;
                    // PerformDeleteProblem applies the same CanModifyHistory test.
                    detail.ReasonForDeleteRequired = !pdhu.CanModifyHistory(ppdh);

                    if (visit != null)
                    {
                        // A completed visit makes the current assessment and plan read-only but
                        // does not stop the rest of the enrichment.
                        if (visit.IsCompleted)
                        {
                            detail.IsCompleteNote = true;
                            detail.CurrentAssessment.ReadOnly = true;
                            detail.CurrentDxPlan.ReadOnly = true;
                        }

                        if (optionsDto.InFND)
                        {
                            // Matches this visit's diagnosis by exact Code10 to supply the current
                            // assessment, the plan and the visit diagnosis id.
                            var visitDx = FindVisitDx(ppdh.Code10, visit);

                            if (visitDx != null)
                            {
                                detail.VisitDiagnosisId = visitDx.VisitDiagnosisUid;
                                detail.CurrentAssessment.Pk = visitDx.VisitDiagnosisUid;
                                detail.CurrentDxPlan.Pk = visitDx.VisitDiagnosisUid;
                                if (!string.IsNullOrEmpty(visitDx.NotesHTML))
                                {
                                    detail.CurrentAssessment.Text = StringConverts.BodyOnly(visitDx.NotesHTML);
                                }
                                else
                                {
                                    detail.CurrentAssessment.Text =
                                        PlainToHTML(visitDx.Notes);
                                }

                                detail.CurrentDxPlan.Text =
                                    StringConverts.BodyOnly(visitDx.DxPlanHTML);
                                // The DST value is copied only when the nullable backing value is
                                // present, so a missing HCC community factor leaves the DTO's
                                // default.
                                if (visitDx.HccCommunityFactorsNull != null)
                                {
                                    detail.HCCDiseaseDSTValue = visitDx.HccCommunityFactors;
                                }
                            }

                            PopulatePreviousData(objectContext, visit, restrictedVisitUids, ppdh.Code10, detail, count);
                            count++;
                        }
                    }

                    items.Add(detail);
                }
            }
            return (items, ppdhList);
        }

        /// <summary>
        /// Merges the categorize reply into the response. Each item is tagged with the name and
        /// sort key of every category problem whose Code equals the item's Pk text (exact,
        /// case-sensitive); if a problem appears under several categories, the last match wins.
        /// Items are sorted by tag only when the categorized box is checked. The categories are
        /// then deep-cloned into the result, and each cloned problem receives a freshly mapped item
        /// for the row whose id matches its Code, ignoring case.
        /// </summary>
        private void PopulateResultsWithImoIplCategoriesData(
            ProblemDiagnosisUtility pdhu,
            List<ActiveProblemItemDto> items,
            IEntityObjectList<PatientProblemDiagnosisHistory> ppdhList,
            ActiveProblemImoIplDto result,
            ImoIplCategorizeDto imoCategorizeResult,
            NeoDate visitDate)
        {
            // Now add categories to the items in ActiveProblemItemDto
            // Foreach problem check the categories for a match
            foreach (var item in items)
            {
                // A null Categories array is treated as empty, so no item is tagged.
                foreach (var category in imoCategorizeResult.Categories ?? Array.Empty<IplCategories>())
                {
                    foreach (var problem in category.Problems)
                    {
                        if (problem.Code == item.Pk.ToString())
                        {
                            item.ImoCategory = category.Name;
                            // Creates a tag to sort on
                            item.SortTag = category.SortOrder.imo.ToString("00000#") + category.SortOrder.alpha.ToString("00000#") +
                                problem.SortOrder.imo.ToString("00000#") + problem.SortOrder.alpha.ToString("00000#");
                        }
                    }
                }
            }

            // Items without a tag compare equal to any other item in ActiveProblemItemDtoComparer.
            if (result.ActiveProblemImoIplStatus.IsCategorizedChecked)
            {
                items.Sort(new ActiveProblemItemDtoComparer());
            }

            if (imoCategorizeResult.Categories != null && imoCategorizeResult.Categories.Length > 0)
            {
                // When the reply has no categories, result.Categories keeps the empty array set by
                // GetImoIplContent, so the loop below finds nothing to fill.
                result.Categories = CloneMethod<IplCategories[]>.DeepClone(imoCategorizeResult.Categories);
            }

            // Generating the Processed IMO IPL Json turns the lists back into this object, so make sure we have the ActiveProblemItemDto for each problem in the list.
            foreach (var ppdh in ppdhList)
            {
                // The count and delete flag are computed once per row, even when the row matches
                // several problems.
                var occurrenceCount = pdhu.HistoryCount(ppdh, visitDate);
                var reasonForDeleteRequired = !pdhu.CanModifyHistory(ppdh);
                foreach (var category in result.Categories)
                {
                    foreach (var problem in category.Problems)
                    {
                        if (problem.Code.ToLower() == ppdh.PatientProblemDiagnosisHistoryUid.ToString().ToLower())
                        {
                            problem.ActiveProblemItem = _activeProblemItemMapper.Map(ppdh);
                            problem.ActiveProblemItem.OccurrenceCount = occurrenceCount;
                            problem.ActiveProblemItem.ReasonForDeleteRequired = reasonForDeleteRequired;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the duplicate, lapsed and related lists of a cleanup reply into the result. It
        /// then attaches a freshly mapped item to each listed problem whose Code matches an active
        /// history row's id, ignoring case; inactive rows get no item. A null or empty list in the
        /// reply leaves the result's empty array in place, so the matching loops run over nothing
        /// for it.
        /// </summary>
        private void PopulateResultsWithImoIplCleanupData(
            ProblemDiagnosisUtility pdhu,
            List<ActiveProblemItemDto> items,
            IEntityObjectList<PatientProblemDiagnosisHistory> ppdhList,
            ActiveProblemImoIplDto result,
            ImoIplCategorizeDto imoCleanupResult,
            NeoDate visitDate)
        {
            // Check for any cleanup issues duplicates, lapsed, resolved
            if (imoCleanupResult.Duplicates != null && imoCleanupResult.Duplicates.Length > 0)
            {
                result.Duplicates = CloneMethod<IplDuplicates[]>.DeepClone(imoCleanupResult.Duplicates);
            }
            if (imoCleanupResult.Lapsed != null && imoCleanupResult.Lapsed.Length > 0)
            {
                result.Lapsed = CloneMethod<IplLapsed[]>.DeepClone(imoCleanupResult.Lapsed);
            }
            if (imoCleanupResult.Related != null && imoCleanupResult.Related.Length > 0)
            {
                result.Related = CloneMethod<IplRelated[]>.DeepClone(imoCleanupResult.Related);
            }

            // Convert each Duplicate and Lapsed problems in the ppdhList to ActiveProblemItemDto, and update the Json ImoCleanup object.
            foreach (var ppdh in ppdhList)
            {
                // IsActive is read once per row; the checks inside the loops skip inactive rows
                // only and do not remove entries from the lists.
                var isActive = ppdh.IsActive;
                var occurrenceCount = pdhu.HistoryCount(ppdh, visitDate);
                var reasonForDeleteRequired = !pdhu.CanModifyHistory(ppdh);
                foreach (var dups in result.Duplicates)
                {
                    // No need to update returned data when it is not active
                    if (isActive)
                    {
                        foreach (var prob in dups.Problems)
                        {
                            if (prob.Code.ToLower() == ppdh.PatientProblemDiagnosisHistoryUid.ToString().ToLower())
                            {
                                prob.ActiveProblemItem = _activeProblemItemMapper.Map(ppdh);
                                prob.ActiveProblemItem.OccurrenceCount = occurrenceCount;
                                prob.ActiveProblemItem.ReasonForDeleteRequired = reasonForDeleteRequired;
                            }
                        }
                    }
                }

                foreach (var related in result.Related)
                {
                    // No need to update returned data when it is not active
                    if (isActive)
                    {
                        foreach (var prob in related.Problems)
                        {
                            if (prob.Code.ToLower() == ppdh.PatientProblemDiagnosisHistoryUid.ToString().ToLower())
                            {
                                prob.ActiveProblemItem = _activeProblemItemMapper.Map(ppdh);
                                prob.ActiveProblemItem.OccurrenceCount = occurrenceCount;
                                prob.ActiveProblemItem.ReasonForDeleteRequired = reasonForDeleteRequired;
                            }
                        }
                    }
                }

                // A lapsed entry is a single problem with its own Code rather than a group, so it
                // is matched directly.
                foreach (var lapsed in result.Lapsed)
                {
                    // No need to update returned data when it is not active
                    if (isActive)
                    {
                        if (lapsed.Code.ToLower() == ppdh.PatientProblemDiagnosisHistoryUid.ToString().ToLower())
                        {
                            lapsed.ActiveProblemItem = _activeProblemItemMapper.Map(ppdh);
                            lapsed.ActiveProblemItem.OccurrenceCount = occurrenceCount;
                            lapsed.ActiveProblemItem.ReasonForDeleteRequired = reasonForDeleteRequired;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes one history row in one of two ways. If the utility allows modifying its history,
        /// the most recent history item is rolled back and null is returned. Otherwise the HTML
        /// reason is converted to text: empty text sets the out flag and returns null with nothing
        /// saved, else the row is marked deleted with that reason and the new row is returned.
        /// After a change the context is saved, and a visit diagnosis with the same codes is
        /// removed from the visit and saved again.
        /// </summary>
        private PatientProblemDiagnosisHistory PerformDeleteProblem(ProblemDiagnosisUtility pdhu, CurrentUserDto user,
            ObjectContext objectContext,
            Visit visit,
            PatientProblemDiagnosisHistory ppdh,
            string reasonForDelete,
            out bool isReasonForDeleteRequired)
        {
            isReasonForDeleteRequired = false;
            // The codes are read before the change and then drive the visit diagnosis lookup after
            // the first save.
            string code9 = ppdh.Code9;
            string code10 = ppdh.Code10;

            PatientProblemDiagnosisHistory newRow = null;
            if (pdhu.CanModifyHistory(ppdh))
            {
                pdhu.DeleteRollbackMostRecentHistoryItem(ppdh);
            }
            else
            {
                string text = cyviRix.Prm.BusinessObject.NonEntityObjects.StringConverts.ConvertHtmlToText(reasonForDelete);
                // When the text ends in a line break, every line break in it is removed: "Entered
                // twice\r\n" becomes "Entered twice", "a\r\nb\r\n" becomes "ab", and a reason
                // reducing to just "\r\n" becomes empty and sets the required flag.
                if (text.EndsWith("\r\n"))
                {
                    text = text.Replace("\r\n", "");
                }

                if (string.IsNullOrEmpty(text))
                {
                    isReasonForDeleteRequired = true;
                    return null;
                }

                newRow = pdhu.MarkAsDeleted(ppdh, text);
            }
            // This save commits the rollback or the deletion whether or not the visit exists;
            // removing the visit diagnosis gets its own save below.
            objectContext.SaveChanges(true, 30, FndAuditHelper.CreateAuditString(visit), visit?.PatientUid);
            if (visit != null)
            {
                var vd = visit.FindVisitDiagnosis(code9, code10);
                if (vd != null)
                {
                    // RemoveDx is waited on through Result, so an exception from it surfaces
                    // wrapped in an AggregateException.
                    _ = _nbos.RemoveDx(vd, user, visit).Result;
                    objectContext.SaveChanges(true, 30, FndAuditHelper.CreateAuditString(visit), visit?.PatientUid);
                }
            }

            return newRow;
        }

        /// <summary>
        /// Finds a visit diagnosis by codes, ignoring case. The first pass looks for an entry
        /// matching both ICD-9 and ICD-10 when both are given; the second takes the first entry
        /// matching ICD-10 alone. Example: looking up ("250.00", "E11.9") on a visit holding only
        /// (null, "e11.9") misses in the first pass and returns that entry in the second. An empty
        /// icd10Code yields null.
        /// </summary>
        private VisitDiagnosis FindVisitDx(Visit visit, string icd9Code, string icd10Code)
        {
            if (!string.IsNullOrEmpty(icd9Code) && !string.IsNullOrEmpty(icd10Code))
            {
                foreach (VisitDiagnosis bo in visit.VisitDiagnosisVisit)
                {
                    if (bo.Code9?.ToUpper().Equals(icd9Code.ToUpper()) ?? false)
                    {
                        if (bo.Code10?.ToUpper().Equals(icd10Code.ToUpper()) ?? false)
                        {
                            return bo;
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(icd10Code))
            {
                foreach (VisitDiagnosis bo in visit.VisitDiagnosisVisit)
                {
                    if (bo.Code10?.ToUpper().Equals(icd10Code.ToUpper()) ?? false)
                    {
                        return bo;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Moves the problem story of the grouping being replaced onto the replacement diagnosis.
        /// It finds the visit's current history row for the replacement Code10, writes the old
        /// row's notes into it, and copies every persistent note history entry of the old grouping
        /// into new entries under that row's grouping. Returns that row, or null when none is
        /// found; in that case the copies carry Guid.Empty as their grouping.
        /// </summary>
        private PatientProblemDiagnosisHistory CopyProblemStoryPlan(ObjectContext objectContext,
            Visit visit,
            Guid groupingUidBeingReplaced,
            DxDto replacementDx,
            string moveForwardNote)
        {
            Guid copyToOrSomething = Guid.Empty;
            PatientProblemDiagnosisHistory retVal = null;
            // ReplaceDiagnosis calls this right after AddDxs, so the current row for the
            // replacement Code10 is looked up in the visit's collection after the add.
            var ppdh = visit.PatientProblemDiagnosisHistoryVisit.FindFirst("Code10 = {0} AND IsCurrentHistoryRow = 1", replacementDx.Code10);
            if (ppdh != null)
            {
                ppdh.Notes = moveForwardNote;
                retVal = ppdh;
                copyToOrSomething = ppdh.GroupingUid;
            }
            // Loads the patient's persistent note data before the complete history of the old
            // grouping is read.
            objectContext.GetObjects("LoadActiveProblemPersistentNoteData",
                    new object[]
                    {
                        "@patientUid",
                        visit.PatientUid.ToString()
                    });
            PersistentNoteHistoryUtility pnhu = new PersistentNoteHistoryUtility(
                    visit.PatientUid,
                    visit.VisitDate,
                    objectContext);

            // New entries are collected first so their current-row flags can be set once all are
            // copied.
            var ppnhToUpdateList = ObjectContext.EntityMapFactory.CreateEntityList<PatientPersistentNoteHistory>();

            foreach (var persistentNote in _persistentNoteService.CompletePersistentNoteHistory(
            objectContext,
            visit.PatientUid,
            groupingUidBeingReplaced,
            Guid.Empty,
            visit.VisitDate))
            {
                var newPN = pnhu.CreatePatientPersistentNoteHistory();

                newPN.GroupingUid = copyToOrSomething;
                newPN.DataTypeId = persistentNote.DataTypeId;
                newPN.NotesHTML = persistentNote.NotesHTML;
                newPN.IsCurrentHistoryRow = persistentNote.IsCurrentHistoryRow;
                newPN.PPDHGroupingUid = copyToOrSomething;
                newPN.ActiveDate = persistentNote.ActiveDate;
                newPN.InactiveDate = persistentNote.InactiveDate;
                newPN.Sequence = persistentNote.Sequence;
                ppnhToUpdateList.Add(newPN);
            }

            // Sorted by Sequence, highest first: the top entry becomes the current row with no
            // inactive date and all others are marked not current. Example: copies with Sequence
            // 1, 2 and 3 leave 3 current and open and 1 and 2 historical, whatever flags their
            // sources had.
            var tempList = ppnhToUpdateList.OrderByDescending(x => x.Sequence).ToList();
            for (int i = 0; i < tempList.Count; i++)
            {
                var pn = tempList[i];
                if (i == 0)
                {
                    pn.InactiveDate = null;
                    pn.IsCurrentHistoryRow = true;
                }
                else
                {
                    pn.IsCurrentHistoryRow = false;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the user's HCC category setting, cached per user for two minutes from when it
        /// was stored. A miss comes back as a null bool?, and then the setting is read and stored;
        /// a cached false is a real value and is returned without a read. A change made elsewhere
        /// can take up to two minutes to show here.
        /// </summary>
        public bool GetHCCCategoryValue(Guid userUid, IPrmCurrentUserSettingsRepository userSettingsRepo)
        {
            string cacheKey = CacheKeyBase + userUid.ToString();
            var cacheValue = _dralanoCache.Get<bool?>(cacheKey);
            bool hccCategoryValue = false;
            if (!cacheValue.HasValue)
            {
                hccCategoryValue = userSettingsRepo.GetOtherSettings<bool>(OtherSettings.HCCCategoryValue);
                _dralanoCache.Add(cacheKey, hccCategoryValue,
                    new MemoryCacheEntryOptions { AbsoluteExpiration = DateTime.UtcNow.AddMinutes(2) });
            }
            else
            {
                hccCategoryValue = cacheValue.Value;
            }
            return hccCategoryValue;
        }

        #region IActiveProblemService Members

        /// <summary>
        /// Legacy content path. It always runs in FND mode with no cleanup banner and no IMO IPL
        /// calls, uses the fixed default columns, and adds HCC totals only when the report service
        /// returns a report. An unknown patient fails; an unknown visit is allowed, with today as
        /// the as-of date and ReadOnly left at its default.
        /// </summary>
        public CommandResult<ActiveProblemDto> GetContent(CurrentUserDto user,
            IPrmCurrentUserSettingsRepository userSettingsRepo,
            ObjectContext objectContext,
            Guid patientId,
            Guid visitId,
            Guid filterId,
            List<Guid> restrictedVisitUids,
            IEnumerable<Guid> dstConfigIds,
            Guid userId)
        {

            var patient = objectContext.GetObject<Patient>(patientId);
            if (patient == null)
            {
                return CommandResult.Failure<ActiveProblemDto>("patientId is invalid");
            }

            // Read once so the same value sets ShowHccModelCat and is passed to the report.
            var hccCategoryValue = GetHCCCategoryValue(user.UserUid, userSettingsRepo);
            var retVal = new ActiveProblemDto() { ShowHccModelCat = hccCategoryValue };
            var visit = objectContext.GetObject<Visit>(visitId);
            NeoDate asOfDate = NeoDate.Today;
            if (visit != null)
            {
                asOfDate = visit.VisitDate;
                retVal.ReadOnly = visit.IsCompleted;
            }

            // In this method not trying to show the cleanup Banner plus other Ima/Ipl Options
            var optionsDto = new GetProblemImoIplOptionsDto
            {
                FilterId = filterId,
                DstConfigIds = dstConfigIds,
                InFND = true,
                ConfigShowCleanupBanner = false // No Banner in legacy apl method.
            };
            var problemDiagnosisUtility = new ProblemDiagnosisUtility(patientId, visitId, asOfDate, objectContext, restrictedVisitUids, user);
            (var items, var ppdhList) = GetPPDHList(problemDiagnosisUtility, objectContext, patientId, visitId, restrictedVisitUids, optionsDto);

            retVal.ColumnItems = DefaultColumnOption().ToArray();
            retVal.ActiveProblemItems = items.ToArray();

            var reportDto = _hccDiseaseService.HCCResultReportRestricted(objectContext,
                restrictedVisitUids,
                patientId,
                visitId,
                userId,
                asOfDate,
                hccCategoryValue);

            if (reportDto != null)
            {
                // The current-year and active-history values are copied as decimals together with
                // their category totals, report year and suspected flag.
                retVal.HCCDiseaseTotal = (decimal)reportDto.HCCDiseaseTotal.CurrentYear.Value;
                retVal.HccCategoryTotal = reportDto.HCCDiseaseTotal.CurrentYear.HccCategoryTotal;
                retVal.HCCActiveHistoryTotal = (decimal)reportDto.HCCDiseaseTotal.ActiveHistory.Value;
                retVal.HccActiveHistoryCategoryTotal = reportDto.HCCDiseaseTotal.ActiveHistory.HccCategoryTotal;
                retVal.ReportYear = reportDto.ReportYear;
                retVal.ContainsSuspected = reportDto.ContainsSuspected;
            }

            return CommandResult.Success(retVal);
        }

        /// <summary>
        /// Full content path. It applies the license status, stores the chosen filter and loads the
        /// user's columns for FND, and loads the rows. When the license allows, it calls the IMO
        /// IPL service for categories and for cleanup and merges whatever came back; it then sets
        /// the banner flag and the HCC totals. The four IMO IPL arrays start empty, so the later
        /// Length checks and loops always have an array to read.
        /// </summary>
        public CommandResult<ActiveProblemImoIplDto> GetImoIplContent(CurrentUser user,
            IPrmCurrentUserSettingsRepository userSettingsRepo,
            ObjectContext objectContext,
            Guid patientId,
            Guid visitId,
            List<Guid> restrictedVisitUids,
            GetProblemImoIplOptionsDto optionsDto)
        {
            // The utility takes the DTO form of the user, so one is built from the CurrentUser's
            // name and id.
            var currentUserDto = new CurrentUserDto()
            {
                Login = user.Username,
                UserUid = user.UserId
            };

            var hccCategoryValue = GetHCCCategoryValue(user.UserId, userSettingsRepo);
            var patient = objectContext.GetObject<Patient>(patientId);
            if (patient == null)
            {
                return CommandResult.Failure<ActiveProblemImoIplDto>("patientId is invalid");
            }
            var result = new ActiveProblemImoIplDto() { ShowHccModelCat = hccCategoryValue };
            result.Categories = new List<IplCategories>().ToArray();
            result.Duplicates = new List<IplDuplicates>().ToArray();
            result.Related = new List<IplRelated>().ToArray();
            result.Lapsed = new List<IplLapsed>().ToArray();
            var visit = objectContext.GetObject<Visit>(visitId);
            NeoDate asOfDate = NeoDate.Today;
            // visitCompleted is true when there is no visit, or when the visit is not completed
            // and not of the strike-out type; it is false for a completed or struck-out visit.
            var visitCompleted = true;
            if (visit != null)
            {
                asOfDate = visit.VisitDate;
                visitCompleted = !visit.IsCompleted && (visit.VisitTypeUid != SystemGuid.VisitType_StrikeOut);
            }

            // The returned license flag gates both IMO IPL calls below; it is not the final banner
            // value, which is set further down.
            var showCleanupBanner = SetImoIplStatus(objectContext, user, userSettingsRepo, result, visit, optionsDto);

            if (optionsDto.InFND)
            {
                result.ColumnItems = GetUserColumnSetting(user, userSettingsRepo);
                // The filter id is saved on every FND load, Guid.Empty included, and
                // GetUserSettingFNDProblemDiagnosisFilterId reads it back.
                userSettingsRepo.SetSetting("FND", "ProblemDiagnosisFilterId", optionsDto.FilterId);
                userSettingsRepo.Save();
            }

            var problemDiagnosisUtility = new ProblemDiagnosisUtility(patientId, visitId, asOfDate, objectContext, restrictedVisitUids, currentUserDto);
            (var items, var ppdhList) = GetPPDHList(problemDiagnosisUtility, objectContext, patientId, visitId, restrictedVisitUids, optionsDto);

            ImoIplCategorizeDto imoCategorizeResult = null;
            ImoIplCategorizeDto imoCleanupResult = null;
            if (showCleanupBanner)
            {
                // An ArgumentException or AggregateException from either call is swallowed and
                // leaves that reply null; because the categorize call runs first, its failure also
                // skips the cleanup call.
                try
                {
                    if (result.ActiveProblemImoIplStatus.IsCategorizedChecked)
                    {
                        // Moving forward we will have one categorize end point, but have three things come back from it
                        // to make it backward compatible we will run the same method but split the results.
                        imoCategorizeResult = _imoIplService.GetIPLCategorize(objectContext, visitId, patientId, ppdhList, user).Result.Result;
                    }
                    // Cleanup is requested only for an open or missing visit and only when the
                    // caller's configuration asks for the banner.
                    if (visitCompleted && optionsDto.ConfigShowCleanupBanner)
                    {
                        imoCleanupResult = _imoIplService.GetIPLCategorize(objectContext, visitId, patientId, ppdhList, user, RequestMode.CleanUp).Result.Result;
                    }
                }
                catch (Exception ex) when (ex is ArgumentException || ex is AggregateException)
                {
                }

                // Populate results for categories only, cleanup only or both, by doing a not null check on each just in case there is an error in one or both.
                if (imoCategorizeResult != null)
                {
                    // no exceptions going to categorize return the data to the UI and the cap gets updated.
                    PopulateResultsWithImoIplCategoriesData(problemDiagnosisUtility, items, ppdhList, result, imoCategorizeResult, asOfDate);
                }
                if (imoCleanupResult != null)
                {
                    // no exceptions going to cleanup return the data to the UI and the cap gets updated.
                    PopulateResultsWithImoIplCleanupData(problemDiagnosisUtility, items, ppdhList, result, imoCleanupResult, asOfDate);
                }

            }

            // The banner shows only when cleanup was allowed and at least one cleanup list has
            // entries. Example: an open visit, a configured banner and two lapsed problems with no
            // duplicates or related entries give true; the same lists on a completed visit give
            // false.
            result.ShowCleanupBanner = (visitCompleted
                && optionsDto.ConfigShowCleanupBanner
                && ((result.Lapsed.Length > 0)
                || (result.Duplicates.Length > 0)
                || (result.Related.Length)> 0));

            // Items are read after the categorize merge, so they carry any category tags and the
            // sort order.
            result.ActiveProblemItems = items.ToArray();

            // Same report as in GetContent, with the current user's id as the user.
            var reportDto = _hccDiseaseService.HCCResultReportRestricted(
                objectContext,
                restrictedVisitUids,
                patientId,
                visitId,
                user.UserId,
                asOfDate,
                hccCategoryValue);

            if (reportDto != null)
            {
                result.HCCDiseaseTotal = (decimal)reportDto.HCCDiseaseTotal.CurrentYear.Value;
                result.HccCategoryTotal = reportDto.HCCDiseaseTotal.CurrentYear.HccCategoryTotal;
                result.HCCActiveHistoryTotal = (decimal)reportDto.HCCDiseaseTotal.ActiveHistory.Value;
                result.HccActiveHistoryCategoryTotal = reportDto.HCCDiseaseTotal.ActiveHistory.HccCategoryTotal;
                result.ReportYear = reportDto.ReportYear;
                result.ContainsSuspected = reportDto.ContainsSuspected;
            }

            return CommandResult.Success(result);
        }

        /// <summary>
        /// Stores the preference that SetImoIplStatus later reads as the categorized checkbox
        /// state, and returns the value that was saved.
        /// </summary>
        public CommandResult<bool> SetUserSettingImoIplCategorizedChecked(
            ObjectContext objectContext,
            IPrmCurrentUserSettingsRepository userSettingsRepo,
            bool isImoIplCategorizedChecked
        )
        {
            userSettingsRepo.SetSetting(SettingType.PreferenceSettingBO, "IsImoIplCategorizedChecked", isImoIplCategorizedChecked);
            userSettingsRepo.Save();
            return CommandResult.Success(isImoIplCategorizedChecked);
        }

        /// <summary>
        /// Applies the user's cleanup choices item by item. Each item takes only its first matching
        /// action, in this order: delete, lapsed (resolve), duplicate, resolved/inactive, then a
        /// resolved time frame change alone; items with none of these are skipped. Deletions are
        /// saved inside PerformDeleteProblem, while status and time frame changes wait for the
        /// single save at the end. A missing row or missing delete reason returns a failure at
        /// once, which skips that final save but leaves deletions already saved in place.
        /// </summary>
        public CommandResult<bool> ImoIplCleanup(
            CurrentUserDto user,
            ObjectContext objectContext,
            Guid patientId,
            Guid visitId,
            IEnumerable<ActiveProblemImoIplCleanupDto> cleanupList)
        {
            NeoDate asOfDate = NeoDate.Today;
            Visit visit = objectContext.GetObject<Visit>(visitId);
            if (visit != null)
            {
                asOfDate = visit.VisitDate;
            }

            var problemDiagnosisFilter = new PatientMedicalHxFilterCriteria();
            var problemDiagnosisUtility = new ProblemDiagnosisUtility(patientId, visitId, asOfDate, objectContext, user);

            problemDiagnosisUtility.GetCurrentListWithFilter(problemDiagnosisFilter, asOfDate);

            var dataSaved = false;

            // Cleanup Save 
            foreach (var item in cleanupList)
            {
                if (item.DeleteItem || item.DuplicateItem || item.LapsedItem || item.ResolvedInactiveItem || item.ResolvedTimeFrame != null)
                {
                    var ppdh = objectContext.GetObject<PatientProblemDiagnosisHistory>(item.Pk);
                    if (ppdh == null)
                    {
                        return CommandResult.Failure<bool>("active problem Pk is invalid");
                    }
                    // newRow starts as the fetched row and is replaced by each utility update, so
                    // a time frame change and the following status change chain onto the same new
                    // row.
                    var newRow = ppdh;

                    if (item.DeleteItem)
                    {
                        var isReasonForDeleteRequired = false;
                        PerformDeleteProblem(
                            problemDiagnosisUtility,
                            user,
                            objectContext,
                            visit,
                            ppdh,
                            item.ReasonForDelete,
                            out isReasonForDeleteRequired);

                        if (isReasonForDeleteRequired)
                        {
                            return CommandResult.Failure<bool>(MissingReasonForDelete);
                        }
                        dataSaved = true;
                    }
                    else if (item.LapsedItem)
                    {
                        if (item.ResolvedTimeFrame != null)
                        {
                            // A change is detected when the time frame id differs or the value
                            // differs, with a null stored value counted as empty text; the date
                            // alone is not compared. Example: a null stored value and an incoming
                            // "" mean no change, while an incoming "2 years" with the same id is a
                            // change.
                            if (item.ResolvedTimeFrame.Id != ppdh.ResolvedTimeFrame.TimeFrameUid ||
                                item.ResolvedTimeFrame.Value != (ppdh.ResolvedTimeFrame.Value == null
                                ? string.Empty
                                : ppdh.ResolvedTimeFrame.Value))
                            {
                                var initProps = new InitTimeFrameProperties
                                {
                                    TimeFrameId = item.ResolvedTimeFrame.Id,
                                    TimeFrameValue = item.ResolvedTimeFrame.Value,
                                    TimeFrameDate = item.ResolvedTimeFrame.Date
                                };
                                newRow = problemDiagnosisUtility.UpdateResolvedTimeFrame(newRow, initProps);
                            }
                        }
                        // Mark the lapsed problem as resolved
                        newRow = problemDiagnosisUtility.UpdateProblemStatus(newRow, SystemGuid.ProblemDiagnosisStatusResolved);
                        dataSaved = true;
                    }
                    else if (item.DuplicateItem)
                    {
                        if (item.ResolvedTimeFrame != null)
                        {
                            if (item.ResolvedTimeFrame.Id != ppdh.ResolvedTimeFrame.TimeFrameUid ||
                                item.ResolvedTimeFrame.Value != (ppdh.ResolvedTimeFrame.Value == null
                                ? string.Empty
                                : ppdh.ResolvedTimeFrame.Value))
                            {
                                var initProps = new InitTimeFrameProperties
                                {
                                    TimeFrameId = item.ResolvedTimeFrame.Id,
                                    TimeFrameValue = item.ResolvedTimeFrame.Value,
                                    TimeFrameDate = item.ResolvedTimeFrame.Date
                                };
                                newRow = problemDiagnosisUtility.UpdateResolvedTimeFrame(newRow, initProps);
                            }
                        }
                        // Make Duplicate
                        newRow = problemDiagnosisUtility.UpdateProblemStatus(newRow, SystemGuid.ProblemDiagnosisStatusDuplicate);
                        dataSaved = true;
                    }
                    else if (item.ResolvedInactiveItem)
                    {
                        // The target status is the current status's ResolvedProblemStatusUid when
                        // that status row exists and sets one; otherwise it is Inactive.
                        var status = SystemGuid.ProblemDiagnosisStatusInactive;
                        var problemDiagnosisStatus = objectContext.GetObject<ListProblemStatus>(ppdh.ProblemStatusUid);
                        if (problemDiagnosisStatus != null && problemDiagnosisStatus.ResolvedProblemStatusUid != Guid.Empty)
                        {
                            status = problemDiagnosisStatus.ResolvedProblemStatusUid;
                        }
                        if (status == Guid.Empty)
                        {
                            status = SystemGuid.ProblemDiagnosisStatusInactive;
                        }

                        if (item.ResolvedTimeFrame != null)
                        {
                            if (item.ResolvedTimeFrame.Id != ppdh.ResolvedTimeFrame.TimeFrameUid ||
                                item.ResolvedTimeFrame.Value != (ppdh.ResolvedTimeFrame.Value == null
                                ? string.Empty
                                : ppdh.ResolvedTimeFrame.Value))
                            {
                                var initProps = new InitTimeFrameProperties
                                {
                                    TimeFrameId = item.ResolvedTimeFrame.Id,
                                    TimeFrameValue = item.ResolvedTimeFrame.Value,
                                    TimeFrameDate = item.ResolvedTimeFrame.Date
                                };
                                newRow = problemDiagnosisUtility.UpdateResolvedTimeFrame(newRow, initProps);
                            }
                        }
                        // Mark with the resolved/inactive status
                        newRow = problemDiagnosisUtility.UpdateProblemStatus(newRow, status);
                        dataSaved = true;
                    }
                    else if (item.ResolvedTimeFrame != null)
                    {
                        // Update Resolved Date
                        if (item.ResolvedTimeFrame != null)
                        {
                            if (item.ResolvedTimeFrame.Id != ppdh.ResolvedTimeFrame.TimeFrameUid ||
                                item.ResolvedTimeFrame.Value != (ppdh.ResolvedTimeFrame.Value == null
                                ? string.Empty
                                : ppdh.ResolvedTimeFrame.Value))
                            {
                                var initProps = new InitTimeFrameProperties
                                {
                                    TimeFrameId = item.ResolvedTimeFrame.Id,
                                    TimeFrameValue = item.ResolvedTimeFrame.Value,
                                    TimeFrameDate = item.ResolvedTimeFrame.Date
                                };
                                newRow = problemDiagnosisUtility.UpdateResolvedTimeFrame(newRow, initProps);
                            }
                        }
                        // This branch sets dataSaved whether or not the time frame actually
                        // differed.
                        dataSaved = true;
                    }
                }
            }
            // One save covers every status and time frame update made in the loop.
            if (dataSaved)
            {
                objectContext.SaveChanges(true, 30, FndAuditHelper.CreateAuditString(visit), visit?.PatientUid);
            }

            return CommandResult.Success(true);
        }
        /// <summary>
        /// Deletes one row through PerformDeleteProblem and returns the row it produced, mapped to
        /// an item. A rolled-back row yields no new row, so an empty item is returned then. An
        /// unknown Pk or a required reason that is missing gives a failure.
        /// </summary>
        public CommandResult<ActiveProblemItemDto> DeleteActiveProblem(CurrentUserDto user,
            ObjectContext objectContext,
            Guid patientId,
            Guid visitId,
            ActiveProblemDeleteItemDto deleteProblem)
        {
            NeoDate asOfDate = NeoDate.Today;
            Visit visit = objectContext.GetObject<Visit>(visitId);
            if (visit != null)
            {
                asOfDate = visit.VisitDate;
            }
            var problemDiagnosisUtility = new ProblemDiagnosisUtility(patientId, visitId, asOfDate, objectContext, user);
            var ppdh = objectContext.GetObject<PatientProblemDiagnosisHistory>(deleteProblem.Pk);
            if (ppdh == null)
            {
                return CommandResult.Failure<ActiveProblemItemDto>("active problem Pk is invalid");
            }
            var isReasonForDeleteRequired = false;
            var newPPDH = PerformDeleteProblem(
                problemDiagnosisUtility,
                user,
                objectContext,
                visit,
                ppdh,
                deleteProblem.ReasonForDelete,
                out isReasonForDeleteRequired);

            if (isReasonForDeleteRequired)
            {
                return CommandResult.Failure<ActiveProblemItemDto>(MissingReasonForDelete);
            }

            var pd = new ActiveProblemItemDto();
            if (newPPDH != null)
            {
                pd = _activeProblemItemMapper.Map(newPPDH);
            }
            return CommandResult.Success(pd);
        }

        /// <summary>
        /// Forces the resolved status onto the incoming item, creating the status object when it is
        /// absent, and passes the item to EditActiveProblem, so any other edited fields in it are
        /// saved as well.
        /// </summary>
        public CommandResult<ActiveProblemItemDto> ResolvedActiveProblem(CurrentUserDto user,
            ObjectContext objectContext,
            Guid patientId,
            Guid visitId,
            ActiveProblemItemDto activeProblem)
        {
            if (activeProblem.ProblemStatus == null)
            {
                activeProblem.ProblemStatus = new ProblemStatusItemDto();
            }
            activeProblem.ProblemStatus.ProblemStatusId = SystemGuid.ProblemDiagnosisStatusResolved;
            return EditActiveProblem(user, objectContext, patientId, visitId, activeProblem);
        }

        /// <summary>
        /// Compares the incoming item field by field with the group's current history row and
        /// applies each difference through the utility, chaining every update onto newRow; the
        /// problem story goes to the persistent note instead. Everything is saved once at the end
        /// when anything changed, and the newest row is mapped back with the current problem story
        /// and occurrence count.
        /// </summary>
        public CommandResult<ActiveProblemItemDto> EditActiveProblem(CurrentUserDto user,
            ObjectContext objectContext,
            Guid patientId,
            Guid visitId,
            ActiveProblemItemDto activeProblem)
        {
            NeoDate asOfDate = NeoDate.Today;
            Visit visit = objectContext.GetObject<Visit>(visitId);
            if (visit != null)
            {
                asOfDate = visit.VisitDate;
            }
            var problemDiagnosisUtility = new ProblemDiagnosisUtility(patientId, visitId, asOfDate, objectContext, user);
            // Loads the patient's persistent note data before the current persistent note of the
            // group is read.
            objectContext.GetObjects("LoadActiveProblemPersistentNoteData",
                    new object[]
                    {
                        "@patientUid",
                        patientId.ToString()
                    });
            var ppdhOrg = objectContext.GetObject<PatientProblemDiagnosisHistory>(activeProblem.Pk);
            if (ppdhOrg == null)
            {
                return CommandResult.Failure<ActiveProblemItemDto>("active problem Pk is invalid");
            }
            // Edits always target the group's current history row, even when the Pk names an older
            // row of the same group.
            var ppdh = problemDiagnosisUtility.GetIsCurrentHistoryRowByGroup(ppdhOrg);

            var newRow = ppdh;
            var persistentNote = _persistentNoteService.CurrentPersistentNote(
                objectContext,
                patientId,
                ppdh.GroupingUid,
                Guid.Empty,
                asOfDate);

            var dataSaved = false;
            // A null status in the item leaves the status unchanged.
            if (activeProblem.ProblemStatus != null && activeProblem.ProblemStatus.ProblemStatusId != ppdh.ProblemStatusUid)
            {
                dataSaved = true;
                newRow = problemDiagnosisUtility.UpdateProblemStatus(newRow, activeProblem.ProblemStatus.ProblemStatusId);
            }

            // The item's ResolvedTimeFrame and OnsetTimeFrame are read here without a null test,
            // so both must be present; the change rule is the same id-or-value test used in
            // ImoIplCleanup.
            if (activeProblem.ResolvedTimeFrame.Id != ppdh.ResolvedTimeFrame.TimeFrameUid ||
                activeProblem.ResolvedTimeFrame.Value != (ppdh.ResolvedTimeFrame.Value == null
                ? string.Empty
                : ppdh.ResolvedTimeFrame.Value))
            {
                dataSaved = true;
                var initProps = new InitTimeFrameProperties
                {
                    TimeFrameId = activeProblem.ResolvedTimeFrame.Id,
                    TimeFrameValue = activeProblem.ResolvedTimeFrame.Value,
                    TimeFrameDate = activeProblem.ResolvedTimeFrame.Date
                };
                newRow = problemDiagnosisUtility.UpdateResolvedTimeFrame(newRow, initProps);
            }

            if (activeProblem.OnsetTimeFrame.Id != ppdh.OnsetTimeFrame.TimeFrameUid ||
                activeProblem.OnsetTimeFrame.Value != (ppdh.OnsetTimeFrame.Value == null
                ? string.Empty
                : ppdh.OnsetTimeFrame.Value))
            {
                dataSaved = true;
                var initProps = new InitTimeFrameProperties
                {
                    TimeFrameId = activeProblem.OnsetTimeFrame.Id,
                    TimeFrameValue = activeProblem.OnsetTimeFrame.Value,
                    TimeFrameDate = activeProblem.OnsetTimeFrame.Date
                };
                newRow =
                problemDiagnosisUtility.UpdateOnsetTimeFrame(newRow, initProps);
            }

            // Notes are compared as received and stored after conversion from HTML to text.
            if (activeProblem.Notes != ppdh.Notes)
            {
                dataSaved = true;
                newRow = problemDiagnosisUtility.UpdateNotes(
                    newRow,
                    StringConverts.ConvertHtmlToText(activeProblem.Notes));
            }

            if (activeProblem.DSMAxis != ppdh.DSMAxis)
            {
                dataSaved = true;
                newRow = problemDiagnosisUtility.UpdateDSMAxis(newRow, activeProblem.DSMAxis);
            }

            // A null ProviderId clears the provider by storing Guid.Empty.
            if (activeProblem.ProviderId != ppdh.ProviderUid)
            {
                dataSaved = true;

                if (activeProblem.ProviderId != null)
                {
                    newRow = problemDiagnosisUtility.UpdateProvider(newRow, activeProblem.ProviderId.Value);
                }
                else
                {
                    newRow = problemDiagnosisUtility.UpdateProvider(newRow, Guid.Empty);
                }
            }

            // An empty problem story leaves the persistent note untouched. Otherwise the current
            // note is updated when it differs, and a new note is added when there is none.
            if (!string.IsNullOrEmpty(activeProblem.ProblemStory))
            {
                PersistentNoteHistoryUtility pnhu = new PersistentNoteHistoryUtility(
                    patientId,
                    asOfDate,
                    objectContext);

                if (persistentNote != null && persistentNote.NotesHTML != activeProblem.ProblemStory)
                {
                    dataSaved = true;
                    persistentNote = pnhu.UpdateNotesHTML(persistentNote, activeProblem.ProblemStory);
                }
                else if (persistentNote == null)
                {
                    dataSaved = true;
                    // create a current item
                    persistentNote = pnhu.AddPersistentNote(PatientPersistentNoteHistory.DataTypeIds.NoteVerb,
                        ppdh.GroupingUid, Guid.Empty, activeProblem.ProblemStory,
                        StringConverts.StringFormatType.RawValue);
                }
            }

            if (dataSaved)
            {
                objectContext.SaveChanges(true, 30, FndAuditHelper.CreateAuditString(visit), visit?.PatientUid);
            }

            // The original row is mapped first and replaced by the newest row when one exists.
            var item = _activeProblemItemMapper.Map(ppdh);
            if (newRow != null)
            {
                item = _activeProblemItemMapper.Map(newRow);
            }
            if (persistentNote != null)
            {
                item.ProblemStory = StringConverts.BodyOnly(persistentNote.NotesHTML);
            }

            // The occurrence count is taken from the row read before the edits.
            item.OccurrenceCount = problemDiagnosisUtility.HistoryCount(ppdh, asOfDate);
            return CommandResult.Success(item);
        }

        /// <summary>
        /// Checks the visit, its link to the patient and a non-empty list, then adds the diagnoses
        /// to the visit through the note business object server and saves unless save is false.
        /// ReplaceDiagnosis passes false so that its own later save commits everything together.
        /// ShouldRunDrugScreening is set on every success.
        /// </summary>
        public async Task<CommandResult<SaveDiagnosesResultDto>> AddDxs(
            CurrentUserDto user,
            ObjectContext objectContext,
            Guid patientId,
            Guid visitId,
            IList<DxDto> dxs,
            bool save = true)
        {
            var visit = objectContext.GetObject<Visit>(visitId);
            if (visit == null)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>("Visit does not exists.");
            }

            if (visit.PatientUid != patientId)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>("Patient is not associated to visit.");
            }

            if (dxs == null || dxs.Count == 0)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>("There are no dxs to add.");
            }

            foreach (var vd in visit.VisitDiagnosisVisit)
            {
                var ignore = vd.Code10;
            }

            var retVal = new SaveDiagnosesResultDto();

            await _nbos.AddDxs(dxs, user, null, objectContext, visit, false, true);
            retVal.ShouldRunDrugScreening = true;
            if (save)
            {
                objectContext.SaveChanges(true, 30, FndAuditHelper.CreateAuditString(visit), visit?.PatientUid);
            }
            return CommandResult.Success(retVal);
        }

        /// <summary>
        /// Adds each problem id through the utility and saves once. A null list fails, but an empty
        /// list still saves and succeeds; an unknown visit falls back to today's date.
        /// </summary>
        public CommandResult<IEnumerable<Guid>> AddProblems(CurrentUserDto user,
            ObjectContext objectContext,
            Guid patientId,
            Guid visitId,
            IEnumerable<Guid> problems)
        {

            var patient = objectContext.GetObject<Patient>(patientId);
            if (patient == null)
            {
                return CommandResult.Failure<IEnumerable<Guid>>("patientId is invalid");
            }

            NeoDate asOfDate = NeoDate.Today;
            Visit visit = objectContext.GetObject<Visit>(visitId);
            if (visit != null)
            {
                asOfDate = visit.VisitDate;
            }

            if (problems == null)
            {
                return CommandResult.Failure<IEnumerable<Guid>>("There are no problems to add.");
            }

            var problemDiagnosisUtility = new ProblemDiagnosisUtility(patientId, visitId, asOfDate, objectContext, user);
            foreach (var problemDiagnosisUid in problems)
            {
                problemDiagnosisUtility.AddProblemDiagnosis(problemDiagnosisUid);
            }

            objectContext.SaveChanges(true, 30, FndAuditHelper.CreateAuditString(visit), visit?.PatientUid);
            return CommandResult.Success(problems);
        }

        /// <summary>
        /// Replaces a diagnosis row with a new one taken from an IMO term. With the same Code10,
        /// the existing row and the matching visit diagnosis are updated in place with the new code
        /// details and saved. With a different Code10, the new diagnosis is added and the old notes
        /// and story are copied onto it. Then either the old visit diagnosis is deleted after its
        /// plan moves to the new one, or, when the visit has no such entry, the old row is resolved
        /// with a replacement note.
        /// </summary>
        public CommandResult<SaveDiagnosesResultDto> ReplaceDiagnosis(
            CurrentUserDto user,
            ObjectContext objectContext,
            Guid patientId,
            Guid visitId,
            ActiveProblemItemToReplaceDto itemToReplace)
        {
            var visit = objectContext.GetObject<Visit>(visitId);
            if (visit == null)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>("Visit does not exists.");
            }

            if (visit.PatientUid != patientId)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>("Patient is not associated to visit.");
            }

            if (itemToReplace.ReplacementDx == null)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>("Missing replacement diagnosis.");
            }

            if (itemToReplace.ProblemToResolve == null)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>("Missing problem to resolve.");
            }

            if (itemToReplace.ProblemToResolve.IsPatientProblem)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>("Problem to resolve is not a diagnosis.");
            }

            // Only the replacement's PrimaryDiagnosis is mapped and added.
            var replacementDxToAdd = _dxMapper.Map(itemToReplace.ReplacementDx.PrimaryDiagnosis);

            NeoDate asOfDate = NeoDate.Today;
            if (visit != null)
            {
                asOfDate = visit.VisitDate;
            }
            var problemDiagnosisUtility = new ProblemDiagnosisUtility(patientId, visitId, asOfDate, objectContext, user);

            var problemDiagnosisFilter = new PatientMedicalHxFilterCriteria();
            problemDiagnosisUtility.GetCurrentListWithFilter(problemDiagnosisFilter, asOfDate);

            var ppdh = objectContext.GetObject<PatientProblemDiagnosisHistory>(itemToReplace.ProblemToResolve.Pk);
            if (ppdh == null)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>("problem to resolve Pk is invalid");
            }

            var dxsAdded = new List<DxDto>();
            dxsAdded.Add(replacementDxToAdd);

            // Example: replacing E11.9 with an E11.9 term that has a different description takes
            // this branch, so the row keeps its grouping and history and no new row is created.
            if (itemToReplace.ProblemToResolve.Code10 == replacementDxToAdd.Code10)
            {
                ppdh.Code9 = replacementDxToAdd.Code9;
                ppdh.CodeDescription = replacementDxToAdd.CodeDescription;
                ppdh.LexicalCodeNull = replacementDxToAdd.LexicalCodeNull;
                ppdh.HccCommunityFactorsNull = replacementDxToAdd.HccCommunityFactorsNull;
                ppdh.HccModelCatNull = replacementDxToAdd.HccModelCatNull;
                ppdh.SnomedCTConceptIdNull = replacementDxToAdd.SnomedCTConceptIdNull;

                var visitDx = FindVisitDx(visit, itemToReplace.ProblemToResolve.Code9, itemToReplace.ProblemToResolve.Code10);
                if (visitDx != null)
                {
                    visitDx.Code9 = replacementDxToAdd.Code9;
                    visitDx.CodeDescription = replacementDxToAdd.CodeDescription;
                    visitDx.LexicalCodeNull = replacementDxToAdd.LexicalCodeNull;
                    visitDx.HccCommunityFactorsNull = replacementDxToAdd.HccCommunityFactorsNull;
                    visitDx.HccModelCatNull = replacementDxToAdd.HccModelCatNull;
                    visitDx.SnomedCTConceptIdNull = replacementDxToAdd.SnomedCTConceptIdNull;
                }

                objectContext.SaveChanges(true, 30, FndAuditHelper.CreateAuditString(visit), visit?.PatientUid);
                return CommandResult.Success(new SaveDiagnosesResultDto { dxs = dxsAdded, ShouldRunDrugScreening = true });
            }

            // Added without saving; Result blocks on the async call, so this method stays
            // synchronous.
            var result = AddDxs(user, objectContext, patientId, visitId, dxsAdded, false).Result;
            // Runs after the add, so the replacement's history row exists to receive the old notes
            // and persistent notes.
            var resultAux = CopyProblemStoryPlan(objectContext, visit, ppdh.GroupingUid, replacementDxToAdd, ppdh.Notes);

            var existingVisitDiagnosis = FindVisitDx(visit, itemToReplace.ProblemToResolve.Code9, itemToReplace.ProblemToResolve.Code10);
            if (existingVisitDiagnosis != null)
            {
                if (itemToReplace.ProblemToResolve.Code10 != replacementDxToAdd.Code10)
                {
                    // The old plan is moved only when it has text and the add above produced a
                    // visit diagnosis for the replacement codes.
                    if (!string.IsNullOrEmpty(existingVisitDiagnosis.DxPlanHTML))
                    {
                        var newVisitDiagnosis = FindVisitDx(visit, replacementDxToAdd.Code9, replacementDxToAdd.Code10);
                        if (newVisitDiagnosis != null)
                        {
                            newVisitDiagnosis.DxPlanHTML = existingVisitDiagnosis.DxPlanHTML;
                        }
                    }

                    existingVisitDiagnosis.Delete();
                }
            }
            else
            {
                // resolve the replaced problem
                var existingPpdh = objectContext.GetObject<PatientProblemDiagnosisHistory>(itemToReplace.ProblemToResolve.Pk);
                // Rows already deleted or detached in this context are left as they are.
                if (existingPpdh != null && (existingPpdh.RowState != DataRowState.Deleted && existingPpdh.RowState != DataRowState.Detached))
                {
                    existingPpdh = problemDiagnosisUtility.UpdateProblemStatus(
                        existingPpdh, SystemGuid.ProblemDiagnosisStatusResolved);

                    // Example: old notes "stable on diet" become "Diagnosis replaced in FND
                    // Existing notes: stable on diet"; empty notes leave only the prefix.
                    var str = ReplacementNoteText;
                    if (!string.IsNullOrEmpty(existingPpdh.Notes))
                    {
                        str += " Existing notes: " + existingPpdh.Notes;
                    }
                    existingPpdh = problemDiagnosisUtility.UpdateNotes(existingPpdh, str);
                }
            }
            // One save commits the added diagnosis, the copied notes and the deletion or
            // resolution.
            objectContext.SaveChanges(true, 30, FndAuditHelper.CreateAuditString(visit), visit?.PatientUid);
            if (resultAux != null)
            {
                // NewProblemItem is filled only when CopyProblemStoryPlan found the replacement's
                // current row.
                result.Result.NewProblemItem = _activeProblemItemMapper.Map(resultAux);
            }

            result.Result.ShouldRunDrugScreening = true;

            return CommandResult.Success(result.Result);
        }

        /// <summary>
        /// Returns every history row of one grouping as of the visit date, each with its
        /// delete-reason flag; no columns, HCC totals or FND enrichment are added.
        /// </summary>
        public CommandResult<ActiveProblemDto> GetProblemDiagnosisHistoryDetail(CurrentUserDto user,
            IPrmCurrentUserSettingsRepository userSettingsRepo,
            ObjectContext objectContext,
            List<Guid> restrictedVisitUids,
            Guid patientId,
            Guid visitId,
            Guid groupingId)
        {
            var patient = objectContext.GetObject<Patient>(patientId);
            if (patient == null)
            {
                return CommandResult.Failure<ActiveProblemDto>("patientId is invalid");
            }

            var hccCategoryValue = GetHCCCategoryValue(user.UserUid, userSettingsRepo);
            var retVal = new ActiveProblemDto() { ShowHccModelCat = hccCategoryValue };

            var visit = objectContext.GetObject<Visit>(visitId);
            NeoDate asOfDate = NeoDate.Today;
            if (visit != null)
            {
                asOfDate = visit.VisitDate;
                retVal.ReadOnly = visit.IsCompleted;
            }
            var problemDiagnosisUtility = new ProblemDiagnosisUtility(patientId, visitId, asOfDate, objectContext, restrictedVisitUids, user);
            var disease = problemDiagnosisUtility.GetGroupHistoryList(groupingId, asOfDate);

            var items = new List<ActiveProblemItemDto>();
            foreach (PatientProblemDiagnosisHistory item in disease)
            {
                var pd = _activeProblemItemMapper.Map(item);
                pd.ReasonForDeleteRequired = !problemDiagnosisUtility.CanModifyHistory(item);
                items.Add(pd);
            }

            retVal.ActiveProblemItems = items.ToArray();

            return CommandResult.Success(retVal);
        }

        /// <summary>
        /// Reads back the filter id that GetImoIplContent saves; an absent or unparseable setting
        /// gives Guid.Empty, which GetFilterCriteria treats as the default filter.
        /// </summary>
        public CommandResult<Guid> GetUserSettingFNDProblemDiagnosisFilterId(ObjectContext objectContext, IPrmCurrentUserSettingsRepository userSettingsRepo)
        {
            var filterIdText = userSettingsRepo.GetSetting("FND", "ProblemDiagnosisFilterId", string.Empty);
            Guid guidTaxonomy = Guid.Empty;
            if (!Guid.TryParse(filterIdText, out guidTaxonomy))
            {
                guidTaxonomy = Guid.Empty;
            }
            return CommandResult.Success<Guid>(guidTaxonomy);
        }

        #endregion

        /// <summary>
        /// Compares ActiveProblemItemDto using SortTag
        /// </summary>
        public class ActiveProblemItemDtoComparer : IComparer<ActiveProblemItemDto>
        {
            /// <summary>
            /// Orders items by SortTag text. When either side or its tag is null, the pair compares
            /// equal, so untagged items get no fixed place relative to tagged ones. Tags are
            /// fixed-width digit strings, so text order follows the numeric order of their four
            /// keys.
            /// </summary>
            public int Compare(ActiveProblemItemDto  x, ActiveProblemItemDto  y)
            {
                if (x == null || x.SortTag == null)
                    return 0;

                if (y == null || y.SortTag == null)
                    return 0;

                return x.SortTag.CompareTo(y.SortTag);
            }
        }
    }
}
