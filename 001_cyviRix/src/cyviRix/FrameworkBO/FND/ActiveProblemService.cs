/*
 * Serves the active-problem list of a patient visit: building it for display, adding problems and
 * diagnoses, replacing one diagnosis with another, and editing, resolving and deleting problem
 * entries. Public methods work on an ObjectContext supplied by the caller and look up the entities
 * they need. They reject entities that are missing or, in most mutating paths, that belong to
 * another patient. They change entities through ProblemDiagnosisUtility, the note business object
 * server or the persistent-note helpers, and the mutating methods commit with SaveChanges.
 * GetContent maps each current history row and adds the matching visit diagnosis text, earlier
 * assessment and plan text found by visit queries, a tile configuration chosen by ICD-10 range,
 * and HCC totals. ReplaceDiagnosis calls AddDxs without saving, copies the old problem's
 * persistent notes to the replacement's grouping, and then saves once at the end.
 */
using AppService.Core.Models.FND.ActiveProblem;
using AppService.Core.Models.FND.DST;
using AppService.Core.Models.FNC;
using AppService.Core.Models.HCCDisease;
using AppService.Core.Repositories;
using FrameworkBO.Server.Interfaces.UserSettings;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using cyviRix.Prm.BusinessObject.NonEntityObjects.ProblemDiagnosis;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Core.Util;
using Neo.Extensions;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using static cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory.PersistentNoteHistoryUtility;
using static cyviRix.Prm.BusinessObject.PatientPersistentNoteHistoryBase;

namespace cyviRix.FrameworkBO.FND
{
    /// <summary>
    /// Holds no state beyond its injected collaborators. Every call works on the ObjectContext
    /// passed in, so the caller owns that unit of work and its lifetime.
    /// </summary>
    public class ActiveProblemService : IActiveProblemService
    {
        /// <summary>
        /// Fixed prefix written into a resolved problem's notes by ReplaceDiagnosis when the visit
        /// has no diagnosis for the replaced code; any existing notes are appended after it.
        /// </summary>
        public const string ReplacementNoteText = "Diagnosis replaced in FND";
        /// <summary>
        /// Maps a problem-diagnosis history row to the item DTO returned by GetContent,
        /// ReplaceDiagnosis, DeleteActiveProblem and EditActiveProblem.
        /// </summary>
        private readonly IAutoTypeMapper<PatientProblemDiagnosisHistory, ActiveProblemItemDto> _activeProblemItemMapper;
        /// <summary>
        /// Adds and removes visit diagnoses; AddDxs awaits it, and DeleteActiveProblem blocks on
        /// its RemoveDx task.
        /// </summary>
        private readonly INoteBusinessObjectServer _nbos;
        /// <summary>
        /// Reads the current persistent note (problem story) and the full persistent-note history
        /// of a problem grouping.
        /// </summary>
        private readonly IPersistentNoteService _persistentNoteService;
        private readonly IHCCDiseaseCalculator _hccDiseaseCalculator;
        /// <summary>
        /// Produces the HCC totals report whose values GetContent copies onto its result.
        /// </summary>
        private readonly IHCCDiseaseService _hccDiseaseService;

        public ActiveProblemService(
                IAutoTypeMapper<PatientProblemDiagnosisHistory, ActiveProblemItemDto> activeProblemItemMapper,
                INoteBusinessObjectServer nbos,
                IPersistentNoteService persistentNoteService,
                IHCCDiseaseCalculator hccDiseaseCalculator,
                IHCCDiseaseService hccDiseaseService
            )
        {
            _activeProblemItemMapper = activeProblemItemMapper;
            _nbos = nbos;
            _persistentNoteService = persistentNoteService;
            _hccDiseaseCalculator = hccDiseaseCalculator;
            _hccDiseaseService = hccDiseaseService;
        }

        /// <summary>
        /// Finds the visit diagnosis whose Code10 equals icd10Code ignoring case, so "e11.9"
        /// matches "E11.9". A null or empty code, or no match, gives null, and entries with a null
        /// Code10 are skipped by the null-conditional. Passing the visit first selects this
        /// case-insensitive overload, which ReplaceDiagnosis uses.
        /// </summary>
        VisitDiagnosis FindVisitDx(Visit visit, string icd10Code)
        {
            if (!string.IsNullOrEmpty(icd10Code))
            {
                foreach (VisitDiagnosis visitDx in visit.VisitDiagnosisVisit)
                {
                    if (visitDx.Code10?.ToUpper().Equals(icd10Code.ToUpper()) ?? false)
                    {
                        return visitDx;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the default column set for the active-problem grid, one ColumnItemDto per listed
        /// column in the listed order; GetContent always applies it.
        /// </summary>
        private List<ColumnItemDto<ActiveProblemColumns>> DefaultColumnOption()
        {
            var colList = new List<ColumnItemDto<ActiveProblemColumns>>();

            var colDefaultList = new List<ActiveProblemColumns>() { ActiveProblemColumns.Symptom,
                                        ActiveProblemColumns.Code,
                                        ActiveProblemColumns.Description,
                                        ActiveProblemColumns.ProblemAssessmentPlan,
                                        ActiveProblemColumns.ProblemAssessmentPlanPrev
                                    };

            colDefaultList.ForEach(x =>
                {
                    colList.Add(new ColumnItemDto<ActiveProblemColumns>
                    {
                        ColumnName = x
                    });
                }
            );

            return colList;
        }

        /// <summary>
        /// An empty filterId means no saved filter, so a default filter limited to active problems
        /// is built. Any other id is handed, together with the context, to the
        /// PatientMedicalHxFilterCriteria constructor that takes an id.
        /// </summary>
        private PatientMedicalHxFilterCriteria GetFilterCriteria(ObjectContext objectContext, Guid filterId)
        {
            PatientMedicalHxFilterCriteria filterCriterion = null;

            if (filterId == Guid.Empty)
            {
                filterCriterion = new PatientMedicalHxFilterCriteria();
                filterCriterion.SetAsDefaultFilter();
                filterCriterion.ShowOnlyActive = true;
            }
            else
            {
                filterCriterion = new PatientMedicalHxFilterCriteria(filterId, objectContext);
            }

            return filterCriterion;
        }

        /// <summary>
        /// Exact, case-sensitive Code10 match that returns the first hit or null. This overload
        /// does not check code10 for empty, so a null code10 matches a diagnosis whose Code10 is
        /// also null. Passing the code first selects it; GetContent and the previous-visit lookups
        /// use it.
        /// </summary>
        private VisitDiagnosis FindVisitDx(string code10, Visit visit)
        {
            VisitDiagnosis visitDx = null;

            foreach (var dx in visit.VisitDiagnosisVisit)
            {
                if (dx.Code10 == code10)
                {
                    visitDx = dx;
                    break;
                }
            }

            return visitDx;
        }

        /// <summary>
        /// Converts plain note text to HTML for the assessment fields. Null or empty text gives
        /// null. Any exception from the converter is swallowed, so the caller also gets null
        /// instead of an error.
        /// </summary>
        private string PlainToHTML(string text)
        {
            string html = null;

            if (string.IsNullOrEmpty(text))
            {
                return html;
            }

            try
            {
                html = StringConverts.ConvertTextToHtml(text);
            }
            catch
            {
                //retain null html if conversion fails.
            }

            return html;
        }

        /// <summary>
        /// Queries the same patient's visits that could hold earlier notes, sorted newest first so
        /// index 0 is the most recent match. Conditions: an optional rendering provider; a visit
        /// type that is either null or not strike-out, private, lab or refill; a clinical note type
        /// that is either the given one or, when none is given, not order, general or general CC;
        /// not the current visit; dated on or before the current visit; and not in
        /// restrictedVisitUids when that list has entries.
        /// </summary>
        private IEntityObjectList<Visit> GetMostRecentPreviousVisit(ObjectContext objectContext, Visit visit, List<Guid> restrictedVisitUids, Guid renderingProviderUid, Guid clinicalNoteTypeUid, int fetchLimit = 1)
        {
            var visitFactory = new VisitFactory(objectContext);

            // Specify, and execute, a fetch specification indicated by:
            // PatientUID, VisitUID! ==, ==, VisitDate > (similar to CareGuideService.GetCareGuides)
            FetchSpecification fetch = new FetchSpecification(visitFactory.EntityMap);

            DynamicQualifier qual = new DynamicQualifier();

            qual.AppendCondition("PatientUid", visit.PatientUid);

            // Guid.Empty skips the provider filter. PopulatePreviousData passes the visit's
            // rendering provider here to get that provider's own earlier notes.
            if (renderingProviderUid != Guid.Empty)
            {
                qual.AppendCondition("RenderingProviderUid", renderingProviderUid);
            }

            // The OR group lets visits with no visit type through, while the nested AND group
            // admits typed visits only when the type is none of the four excluded ones.
            qual.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
            //If VisitTypeUid is null or not strikeout or private or lab or refill
            qual.AppendCondition("VisitTypeUid", null);
            qual.BeginGroupCondition(DynamicQualifier.ConjunctorType.And);
            qual.AppendCondition("VisitTypeUid", DynamicQualifier.ComparisonType.NotEquals, SystemGuid.VisitType_StrikeOut);
            qual.AppendCondition("VisitTypeUid", DynamicQualifier.ComparisonType.NotEquals, SystemGuid.VisitType_Private);
            qual.AppendCondition("VisitTypeUid", DynamicQualifier.ComparisonType.NotEquals, SystemGuid.VisitType_Lab);
            qual.AppendCondition("VisitTypeUid", DynamicQualifier.ComparisonType.NotEquals, SystemGuid.VisitType_Refill);
            qual.EndGroupCondition();
            qual.EndGroupCondition();

            if (clinicalNoteTypeUid != Guid.Empty)
            {
                qual.AppendCondition("ClinicalNoteTypeUid", clinicalNoteTypeUid);
            }

            // With no specific note type requested, order and general note types are excluded
            // instead.
            if (clinicalNoteTypeUid == Guid.Empty)
            {
                qual.BeginGroupCondition(DynamicQualifier.ConjunctorType.And);
                qual.AppendCondition("ClinicalNoteTypeUid", DynamicQualifier.ComparisonType.NotEquals, SystemGuid.ClinicalNoteType_Order);
                qual.AppendCondition("ClinicalNoteTypeUid", DynamicQualifier.ComparisonType.NotEquals, SystemGuid.ClinicalNoteType_General);
                qual.AppendCondition("ClinicalNoteTypeUid", DynamicQualifier.ComparisonType.NotEquals, SystemGuid.ClinicalNoteType_GeneralCC);
                qual.EndGroupCondition();
            }

            qual.AppendCondition("VisitUid", DynamicQualifier.ComparisonType.NotEquals, visit.VisitUid);
            // LessThanOrEquals, together with the VisitUid exclusion above, keeps other visits on
            // the same date as candidates.
            qual.AppendCondition("VisitDate", DynamicQualifier.ComparisonType.LessThanOrEquals, visit.VisitDate);

            // A null or empty restriction list adds no NOT IN clause.
            if (restrictedVisitUids != null && restrictedVisitUids.Count > 0)
            {
                qual.AppendNotInCondition("VisitUid", restrictedVisitUids.ToArray());
            }

            fetch.Qualifier = qual.Qualifer;

            fetch.SortOrderings = new List<PropertyComparer>
                                    {
                                        new PropertyComparer("VisitDate", SortDirection.Descending)
                                    }.ToArray();

            IEntityObjectList<Visit> prevvisit = visitFactory.Find(fetch);

            return prevvisit;
        }

        /// <summary>
        /// Fills three kinds of earlier text on the DTO. They come from the latest qualifying
        /// earlier visit by any provider, the latest by this visit's rendering provider, and the
        /// latest of this visit's note type. Each lookup issues its own visit query, so GetContent
        /// runs three queries per listed problem. All filled fields are marked read-only. Text and
        /// Pk are set only when the chosen visit has a diagnosis with exactly the same Code10.
        /// </summary>
        private void PopulatePreviousData(ObjectContext objectContext, Visit visit, List<Guid> restrictedVisitUids, string code10, ActiveProblemItemDto detail, int fetchLimit = 1)
        {
            //previous note

            var prevvisit = GetMostRecentPreviousVisit(objectContext, visit, restrictedVisitUids, Guid.Empty, Guid.Empty, fetchLimit);

            if (prevvisit.Count > 0)
            {
                Visit targetVisit = null;

                // prevvisit is newest first, so the first visit dated on or before
                // LastDiagnosisDate is the latest such visit. Example: earlier visits on days 30,
                // 20 and 10 with LastDiagnosisDate on day 25 pick day 20.
                if (detail.LastDiagnosisDate.HasValue)
                {
                    targetVisit = prevvisit.Where(v => v.VisitDate <= detail.LastDiagnosisDate.Value).FirstOrDefault();
                }

                // With no diagnosis date, or when every earlier visit is after it, the code falls
                // back to the last element, which is the oldest visit in the list. With
                // LastDiagnosisDate on day 5 in the example above, the day 10 visit is chosen.
                if (targetVisit == null)
                {
                    targetVisit = prevvisit.LastOrDefault();
                }

                detail.PreviousAssessment.VisitDate = targetVisit.VisitDate;
                detail.PreviousDxPlan.VisitDate = targetVisit.VisitDate;
                detail.PreviousAssessment.ReadOnly = true;
                detail.PreviousDxPlan.ReadOnly = true;

                var visitDx = FindVisitDx(code10, targetVisit);

                if (visitDx != null)
                {
                    detail.PreviousAssessment.Pk = visitDx.VisitDiagnosisUid;
                    detail.PreviousDxPlan.Pk = visitDx.VisitDiagnosisUid;
                    // HTML notes take precedence and are cut down to their body. Only when they
                    // are empty is the plain Notes text converted, which can leave Text null.
                    if (!string.IsNullOrEmpty(visitDx.NotesHTML))
                    {
                        detail.PreviousAssessment.Text = StringConverts.BodyOnly(visitDx.NotesHTML);
                    }
                    else
                    {
                        detail.PreviousAssessment.Text = PlainToHTML(visitDx.Notes);
                    }

                    // The plan comes from DxPlanHTML alone; there is no plain-text fallback as
                    // there is for the assessment.
                    detail.PreviousDxPlan.Text = StringConverts.BodyOnly(visitDx.DxPlanHTML);
                }
            }

            //previous note created by current user

            var prevvisitByCurrentUser = GetMostRecentPreviousVisit(objectContext, visit, restrictedVisitUids, visit.RenderingProviderUid, Guid.Empty);

            if (prevvisitByCurrentUser.Count > 0)
            {
                // Index 0 is the rendering provider's most recent earlier visit. This differs from
                // the first block, which may pick an older visit based on the diagnosis date.
                detail.CurrentUserPreviousAssessment.VisitDate = prevvisitByCurrentUser[0].VisitDate;
                detail.CurrentUserPreviousDxPlan.VisitDate = prevvisitByCurrentUser[0].VisitDate;
                detail.CurrentUserPreviousAssessment.ReadOnly = true;
                detail.CurrentUserPreviousDxPlan.ReadOnly = true;

                var visitDx = FindVisitDx(code10, prevvisitByCurrentUser[0]);

                if (visitDx != null)
                {
                    detail.CurrentUserPreviousAssessment.Pk = visitDx.VisitDiagnosisUid;
                    detail.CurrentUserPreviousDxPlan.Pk = visitDx.VisitDiagnosisUid;
                    if (!string.IsNullOrEmpty(visitDx.NotesHTML))
                    {
                        detail.CurrentUserPreviousAssessment.Text = StringConverts.BodyOnly(visitDx.NotesHTML);
                    }
                    else
                    {
                        detail.CurrentUserPreviousAssessment.Text = PlainToHTML(visitDx.Notes);
                    }

                    detail.CurrentUserPreviousDxPlan.Text = StringConverts.BodyOnly(visitDx.DxPlanHTML);
                }
            }

            detail.PreviousDxPlanSameNoteType = GetPreviousDxPlanSameNoteType(objectContext, visit, restrictedVisitUids, code10);
        }

        /// <summary>
        /// Returns an empty DTO when no earlier visit shares this visit's clinical note type.
        /// Otherwise the date, read-only flag and VisitId come from the most recent such visit,
        /// even if it lacks the diagnosis. Pk, plan text and the "samenote" optional macro are
        /// added only when that visit has the exact Code10.
        /// </summary>
        private DstDxTextDto GetPreviousDxPlanSameNoteType(ObjectContext objectContext, Visit visit, List<Guid> restrictedVisitUids, string code10)
        {
            DstDxTextDto previousDxPlan = new DstDxTextDto();

            var prevvisit = GetMostRecentPreviousVisit(objectContext, visit, restrictedVisitUids, Guid.Empty, visit.ClinicalNoteTypeUid);

            if (prevvisit.Count == 0)
            {
                return previousDxPlan;
            }

            previousDxPlan.VisitDate = prevvisit[0].VisitDate;
            previousDxPlan.ReadOnly = true;
            previousDxPlan.VisitId = prevvisit[0].VisitUid;

            var visitDx = FindVisitDx(code10, prevvisit[0]);

            if (visitDx == null)
            {
                return previousDxPlan;
            }

            previousDxPlan.Pk = visitDx.VisitDiagnosisUid;
            previousDxPlan.Text = StringConverts.BodyOnly(visitDx.DxPlanHTML);
            previousDxPlan.OptionalMacros.Add("samenote");

            return previousDxPlan;
        }

        /// <summary>
        /// Tells whether an ICD-10 code falls within a comma-separated range specification. Both
        /// inputs are trimmed and upper-cased first, and either one being null or empty gives
        /// false. An entry such as "I10" must equal the code. An entry with a dash and one value,
        /// such as "E11-", matches codes that start with that value. "E10-E12" matches codes from
        /// E10 up to, but not including, E12 by string CompareTo. The first matching entry returns
        /// true.
        /// </summary>
        public static bool IsDiagnosisCodeInRange(string rangeSpecification, string lookFor)
        {
            // clean data
            if (!string.IsNullOrEmpty(lookFor))
            {
                lookFor = lookFor.Trim().ToUpper();
            }

            if (!string.IsNullOrEmpty(rangeSpecification))
            {
                rangeSpecification = rangeSpecification.Trim().ToUpper();
            }

            // data escape
            if (string.IsNullOrEmpty(rangeSpecification) ||
                string.IsNullOrEmpty(lookFor))
            {
                return false;
            }

            // Grab the ranges 
            var ranges = rangeSpecification.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var range in ranges)
            {
                // A leading or a trailing dash both make a one-value entry a prefix match, because
                // the split drops empty parts: "-E11" and "E11-" behave alike.
                bool isApproximation = range.Contains("-");
                var rangeValues = range.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

                // Entries with more than one dash, such as "A-B-C", split into three parts and are
                // skipped.
                if (rangeValues.Length >= 1 && rangeValues.Length <= 2)
                {
                    if (rangeValues.Length == 1)
                    {
                        if (isApproximation)
                        {
                            if (lookFor.StartsWith(rangeValues[0].Trim()))
                            {
                                return true;
                            }
                        }
                        else
                        {
                            if (rangeValues[0].Trim() == lookFor)
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // The lower bound is inclusive and the upper exclusive, compared as
                        // strings rather than as code values. "E11.9" is inside "E10-E12", but
                        // "E12.1" is not, since "E12" sorts before "E12.1". String CompareTo uses
                        // the current culture.
                        if (rangeValues[0].Trim().CompareTo(lookFor) <= 0 &&
                            rangeValues[1].Trim().CompareTo(lookFor) > 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Picks the Dx tile configuration for a code. It starts with the default FND tile id and
        /// replaces it with the first configuration, among those with the given ids, whose Range
        /// contains the code per IsDiagnosisCodeInRange. A null or empty code, or a null or empty
        /// id list, skips the query and keeps the default. No sort order is set on the fetch, so
        /// when several ranges match, the one chosen depends on the order the context returns them.
        /// </summary>
        private Guid GetDxTileConfigurationId(ObjectContext objectContext, string icd10Code, IEnumerable<Guid> dstConfigIds)
        {
            var dxTileConfigId = SystemGuid.FndDefaultDxTileUid;

            // Materialised once so the same list serves both the Any check and the IN condition.
            var dstConfigIdList = dstConfigIds?.ToList();
            if (!string.IsNullOrEmpty(icd10Code) &&
                dstConfigIdList != null &&
                dstConfigIdList.Any())
            {
                var fetchSpec = new FetchSpecification(typeof(ListDxTileConfiguration));

                var qual = new DynamicQualifier();
                qual.AppendInCondition("DxTileConfigurationUid", dstConfigIdList);
                fetchSpec.Qualifier = qual.Qualifer;

                var dxTileConfigs = objectContext.GetObjects<ListDxTileConfiguration>(fetchSpec);

                foreach (var dxTileConfig in dxTileConfigs)
                {
                    if (IsDiagnosisCodeInRange(dxTileConfig.Range, icd10Code))
                    {
                        dxTileConfigId = dxTileConfig.DxTileConfigurationUid;
                        break;
                    }
                }
            }

            return dxTileConfigId;
        }

        /// <summary>
        /// Carries a replaced problem's story over to the replacement diagnosis on the visit. If
        /// the visit has a current history row for the replacement Code10, that row gets the old
        /// notes and supplies the grouping id; otherwise the grouping id stays Guid.Empty. Each
        /// persistent-note history row of the old grouping is then duplicated under that grouping
        /// id, keeping data type, HTML, dates and sequence. The replacement history row, possibly
        /// null, is returned.
        /// </summary>
        private PatientProblemDiagnosisHistory CopyProblemStoryPlan(
                ObjectContext objectContext,
                Visit visit,
                Guid groupingUidBeingReplaced,
                DxDto replacementDx,
                string moveForwardNote
            )
        {
            var replacementGroupingUid = Guid.Empty;
            //Check if replacement diagnosis already exists; compute grouping uid to use
            PatientProblemDiagnosisHistory replacementDxHistory = visit.PatientProblemDiagnosisHistoryVisit
                                                                        .FindFirst("Code10 = {0} AND IsCurrentHistoryRow = 1", replacementDx.Code10);
            if (replacementDxHistory != null)
            {
                replacementDxHistory.Notes = moveForwardNote;
                replacementGroupingUid = replacementDxHistory.GroupingUid;
            }

            //load persistent note history
            objectContext.GetObjects("LoadActiveProblemPersistentNoteData",
                                        new object[] {
                                            "@patientUid", visit.PatientUid.ToString()
                                        });

            //instantiate persistent notes history utility
            PersistentNoteHistoryUtility persistentNoteHistoryUtility = new PersistentNoteHistoryUtility(visit.PatientUid, visit.VisitDate, objectContext);

            //Replicate new PersistentNoteHistory using POCO 
            IEntityObjectList<PatientPersistentNoteHistory> newPersistentNoteHistories = Neo.Core.ObjectContext.EntityMapFactory.CreateEntityList<PatientPersistentNoteHistory>();
            Guid groupingUidBeingReplacedPersistNote = Guid.Empty;
            // Fetches the persistent-note history of the grouping being replaced, passing the
            // visit date; each row returned becomes one new row below.
            var problemPatientHistory = _persistentNoteService.CompletePersistentNoteHistory(
                                                objectContext,
                                                visit.PatientUid,
                                                groupingUidBeingReplaced,
                                                Guid.Empty,
                                                visit.VisitDate
                                            );
            foreach (var previousPatientHistory in problemPatientHistory)
            {
                PatientPersistentNoteHistory newPatientHistory = persistentNoteHistoryUtility.CreatePatientPersistentNoteHistory();
                if (groupingUidBeingReplacedPersistNote == Guid.Empty)
                {
                    groupingUidBeingReplacedPersistNote = newPatientHistory.GroupingUid;
                }
                // Both the grouping and the PPDH grouping point at the replacement problem, so
                // when no replacement row was found the copies carry Guid.Empty.
                newPatientHistory.GroupingUid = replacementGroupingUid;
                newPatientHistory.DataTypeId = previousPatientHistory.DataTypeId;
                newPatientHistory.NotesHTML = previousPatientHistory.NotesHTML;
                newPatientHistory.IsCurrentHistoryRow = previousPatientHistory.IsCurrentHistoryRow;
                newPatientHistory.PPDHGroupingUid = replacementGroupingUid;
                newPatientHistory.ActiveDate = previousPatientHistory.ActiveDate;
                newPatientHistory.InactiveDate = previousPatientHistory.InactiveDate;
                newPatientHistory.Sequence = previousPatientHistory.Sequence;

                newPersistentNoteHistories.Add(newPatientHistory);
            }
            // Flags on the copies are recomputed, whatever the source flags were. After sorting by
            // Sequence descending, index 0 becomes the current row with no inactive date and all
            // others become non-current. Example: copies with sequences 1, 2 and 3 make the
            // sequence 3 copy current.
            List<PatientPersistentNoteHistory> newPersistentHistory = newPersistentNoteHistories
                                                                        .OrderByDescending(x => x.Sequence)
                                                                            .ToList();
            for (int i = 0; i < newPersistentHistory.Count; i++)
            {
                PatientPersistentNoteHistory pastHistory = newPersistentHistory[i];

                //finalize flags
                if (i == 0)
                {
                    pastHistory.InactiveDate = (DateTime?)null;
                    pastHistory.IsCurrentHistoryRow = true;
                }
                else
                {
                    pastHistory.IsCurrentHistoryRow = false;
                }
            }

            return replacementDxHistory;
        }


        /// <summary>
        /// Adds diagnoses to a visit through the note business object server. It first checks that
        /// the visit exists, that it belongs to patientId, and that dxs has at least one entry.
        /// Every successful call sets ShouldRunDrugScreening. With save false the changes stay
        /// pending in the context, which ReplaceDiagnosis relies on to commit everything with one
        /// SaveChanges.
        /// </summary>
        public async Task<CommandResult<SaveDiagnosesResultDto>> AddDxs(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, IList<DxDto> dxs, bool save = true)
        {
            Visit visit = objectContext.GetObject<Visit>(visitId);

            if (visit == null)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>($"Visit does not exists.");
            }

            if (visit.PatientUid != patientId)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>($"Patient is not associated to visit.");
            }

            if (dxs == null || dxs.Count == 0)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>($"There are no dxs to add.");
            }

            foreach (VisitDiagnosis dx in visit.VisitDiagnosisVisit)
            {
                var code10 = dx.Code10;
            }

            var result = new SaveDiagnosesResultDto();

            await _nbos.AddDxs(dxs, user, null, objectContext, visit, false, true);
            result.ShouldRunDrugScreening = true;

            //save any pending changes.
            if (save)
            {
                objectContext.SaveChanges(true, 30);
            }

            return CommandResult.Success<SaveDiagnosesResultDto>(result);
        }

        /// <summary>
        /// Adds each problem id through ProblemDiagnosisUtility for the visit date, or for today
        /// when the visit is not found, and then saves. A null list fails. An empty list succeeds
        /// after a save with nothing added. The success result wraps the input sequence itself.
        /// </summary>
        public CommandResult<IEnumerable<Guid>> AddProblems(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, IEnumerable<Guid> problems)
        {
            var patient = objectContext.GetObject<Patient>(patientId);

            if (patient == null)
            {
                return CommandResult.Failure<IEnumerable<Guid>>($"patientId is invalid");
            }

            ActiveProblemDto result = new ActiveProblemDto();
            NeoDate visitDate = NeoDate.Today;

            var visit = objectContext.GetObject<Visit>(visitId);
            if (visit != null)
            {
                visitDate = visit.VisitDate;

                result.ReadOnly = visit.IsCompleted;
            }


            if (problems == null)
            {
                return CommandResult.Failure<IEnumerable<Guid>>($"There are no problems to add.");
            }

            var problemDiagnosisUtility = new ProblemDiagnosisUtility(patientId, visitId, visitDate, objectContext, user);

            foreach (var problem in problems)
            {
                problemDiagnosisUtility.AddProblemDiagnosis(problem);
            }


            //save any pending changes.
            objectContext.SaveChanges(true, 30);

            return CommandResult.Success<IEnumerable<Guid>>(problems);
        }


        /// <summary>
        /// Replaces one diagnosis on the active-problem list with another within a visit. After
        /// validation it builds a DxDto from the replacement's primary diagnosis, adds it to the
        /// visit without saving, and moves the old problem's notes and persistent story to the
        /// replacement. If the visit has a diagnosis for the old code, that diagnosis's plan is
        /// moved and the old diagnosis deleted; otherwise the old history row is marked resolved
        /// with an explanatory note. One SaveChanges then commits everything before the new item is
        /// mapped.
        /// </summary>
        public CommandResult<SaveDiagnosesResultDto> ReplaceDiagnosis(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, ActiveProblemItemToReplaceDto itemToReplace)
        {
            //getObject returns null (provided there is no exception thrown) if the Visit Id given doesn't exist or the Visit Id is Guid.Empty

            Visit visit = objectContext.GetObject<Visit>(visitId);

            if (visit == null)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>($"Visit does not exists.");
            }

            if (visit.PatientUid != patientId)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>($"Patient is not associated to visit.");
            }

            if (itemToReplace.ReplacementDx == null)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>($"Missing replacement diagnosis.");
            }

            if (itemToReplace.ProblemToResolve == null)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>($"Missing problem to resolve.");
            }

            if (itemToReplace.ProblemToResolve.IsPatientProblem)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>($"Problem to resolve is not a diagnosis.");
            }

            var replacementDx = new DxDto();

            replacementDx.Code10 = itemToReplace.ReplacementDx.PrimaryDiagnosis.Icd10Code;
            replacementDx.Code9 = itemToReplace.ReplacementDx.PrimaryDiagnosis.Icd9Code;
            replacementDx.CodeDescription = itemToReplace.ReplacementDx.PrimaryDiagnosis.Description;

            if (!string.IsNullOrEmpty(itemToReplace.ReplacementDx.PrimaryDiagnosis.Dsm))
            {
                replacementDx.DSMAxis = itemToReplace.ReplacementDx.PrimaryDiagnosis.Dsm;
            }

            // long.Parse throws on a non-numeric LexCode, so such input ends the call with an
            // exception instead of a failure result.
            if (!string.IsNullOrEmpty(itemToReplace.ReplacementDx.PrimaryDiagnosis.LexCode))
            {
                replacementDx.LexicalCodeNull = long.Parse(itemToReplace.ReplacementDx.PrimaryDiagnosis.LexCode);
            }

            // Only the first RAF value is used. HccModelCat is parsed with int.Parse at the same
            // time, so both must be numeric whenever any RAF is present.
            if (itemToReplace.ReplacementDx.PrimaryDiagnosis.Icd10Rafs.Any())
            {
                replacementDx.HccCommunityFactorsNull = decimal.Parse(itemToReplace.ReplacementDx.PrimaryDiagnosis.Icd10Rafs.First());
                replacementDx.HccModelCatNull = int.Parse(itemToReplace.ReplacementDx.PrimaryDiagnosis.Icd10HccModelCat);
            }

            NeoDate visitDate = NeoDate.Today;
            if (visit != null)
            {
                visitDate = visit.VisitDate;
            }

            var problemDiagnosisUtility = new ProblemDiagnosisUtility(patientId, visitId, visitDate, objectContext, user);
            problemDiagnosisUtility.GetCurrentListWithFilter(new PatientMedicalHxFilterCriteria(), visitDate);

            // Ownership is checked against patientId, so a Pk belonging to another patient is
            // rejected before anything is changed.
            var oldActiveProblem = objectContext.GetObject<PatientProblemDiagnosisHistory>(itemToReplace.ProblemToResolve.Pk);

            if (oldActiveProblem == null || oldActiveProblem.PatientUid != patientId)
            {
                return CommandResult.Failure<SaveDiagnosesResultDto>($"problem to resolve Pk is invalid");
            }

            var replacementDxs = new List<DxDto>();
            replacementDxs.Add(replacementDx);

            // save is false, so the added diagnosis stays pending until the single save below, and
            // .Result waits on the task synchronously. Running this before CopyProblemStoryPlan
            // means a replacement history row this call puts in the context can be found there.
            var result = this.AddDxs(user, objectContext, patientId, visitId, replacementDxs, false).Result;

            // The old problem's Notes become the replacement row's notes, and its persistent notes
            // are copied under the replacement grouping.
            var replacementProblem = CopyProblemStoryPlan(objectContext, visit, oldActiveProblem.GroupingUid, replacementDx, oldActiveProblem.Notes);

            // A case-insensitive lookup of the old code on this visit decides between moving the
            // plan and resolving the history row.
            var oldDxPlan = FindVisitDx(visit, itemToReplace.ProblemToResolve.Code10);

            if (oldDxPlan != null)
            {
                //if the code is the same as the one we are replacing there is no need to update.
                if (itemToReplace.ProblemToResolve.Code10 != replacementDx.Code10)
                {
                    if (!string.IsNullOrEmpty(oldDxPlan.DxPlanHTML))
                    {
                        var replacementVisitDx = FindVisitDx(visit, replacementDx.Code10);
                        if (replacementVisitDx != null)
                        {
                            //We only want to move forward what is written in dx/plan.
                            //We will not move forward Findings and Plan since the replacement dx should have plans that are associated to it.
                            //If the provider decides to use the Findings and Plan from a removed dx, he can copy from the previous visit.

                            replacementVisitDx.DxPlanHTML = oldDxPlan.DxPlanHTML;
                        }
                    }

                    oldDxPlan.Delete();
                }
            }
            else
            {

                // The row is reloaded by Pk and skipped if it has already been deleted or detached
                // in this context.
                var problemDiagnosis = objectContext.GetObject<PatientProblemDiagnosisHistory>(itemToReplace.ProblemToResolve.Pk);
                if (problemDiagnosis != null && problemDiagnosis.RowState != DataRowState.Deleted && problemDiagnosis.RowState != DataRowState.Detached)
                {
                    // Update the Problem Status
                    problemDiagnosis = problemDiagnosisUtility.UpdateProblemStatus(problemDiagnosis, SystemGuid.ProblemDiagnosisStatusResolved);

                    // Update the Notes
                    string notes = ReplacementNoteText;

                    // Example: existing notes "stable" become "Diagnosis replaced in FND Existing
                    // notes: stable"; with no existing notes only the prefix is stored.
                    if (!string.IsNullOrEmpty(problemDiagnosis.Notes))
                    {
                        notes = $"{notes} Existing notes: {problemDiagnosis.Notes}";
                    }

                    problemDiagnosis = problemDiagnosisUtility.UpdateNotes(problemDiagnosis, notes);
                }
            }

            //IMP:: Save Any Pending Changes

            objectContext.SaveChanges(true, 30);

            // Null when the visit had no current history row for the replacement code;
            // NewProblemItem is then left unset.
            if (replacementProblem != null)
            {
                result.Result.NewProblemItem = _activeProblemItemMapper.Map(replacementProblem);
            }

            //IMP:: Flagging to Trigger Drug Screening after Saving Dx
            result.Result.ShouldRunDrugScreening = true;

            return CommandResult.Success<SaveDiagnosesResultDto>(result.Result);
        }

        /// <summary>
        /// Builds the active-problem view for a patient and an optional visit. The visit date, or
        /// today when the visit is not found, is the date used to build the list, which comes from
        /// ProblemDiagnosisUtility with the chosen filter. Each problem is mapped and given its
        /// tile configuration, current problem story and delete rule. When a visit exists, it also
        /// gets the current visit diagnosis text and earlier assessment and plan text. HCC totals
        /// are added last. The user setting "HCCCategoryValue" (default false) sets ShowHccModelCat
        /// and is also passed to the HCC report.
        /// </summary>
        public CommandResult<ActiveProblemDto> GetContent(CurrentUserDto user, IPrmCurrentUserSettingsRepository userSettingsRepo, ObjectContext objectContext, Guid patientId, Guid visitId, Guid filterId, List<Guid> restrictedVisitUids, IEnumerable<Guid> dstConfigIds)
        {
            var patient = objectContext.GetObject<Patient>(patientId);

            if (patient == null)
            {
                return CommandResult.Failure<ActiveProblemDto>($"patientId is invalid");
            }

            bool showHccModelCat = userSettingsRepo.GetOtherSettings<bool>("HCCCategoryValue", false);

            var result = new ActiveProblemDto();
            result.ShowHccModelCat = showHccModelCat;

            NeoDate visitDate = NeoDate.Today;

            var visit = objectContext.GetObject<Visit>(visitId);
            if (visit != null)
            {
                visitDate = visit.VisitDate;

                // A completed visit makes the whole DTO read-only; the matching per-item flags are
                // set inside the loop.
                result.ReadOnly = visit.IsCompleted;
            }

            // Default column
            result.ColumnItems = DefaultColumnOption().ToArray();

            var problemDiagnosisUtility = new ProblemDiagnosisUtility(patientId, visitId, visitDate, objectContext, restrictedVisitUids, user);
            var activeProblems = problemDiagnosisUtility.GetCurrentListWithFilter(GetFilterCriteria(objectContext, filterId), visitDate);

            //load persistent note history

            objectContext.GetObjects("LoadActiveProblemPersistentNoteData",
                                        new object[] {
                                            "@patientUid", patientId.ToString()
                                        });

            // Set Values
            var activeProblemList = new List<ActiveProblemItemDto>();

            // The per-problem loop runs inside an ObjectContextUnloadType scope for Visit and
            // VisitDiagnosis, which is disposed when the loop ends. All the visit queries made by
            // PopulatePreviousData happen inside this scope.
            using (new ObjectContextUnloadType(objectContext, typeof(Visit), typeof(VisitDiagnosis)))
            {
                int fetchLimit = 1;
                foreach (var detail in activeProblems)
                {
                    var activeProblem = _activeProblemItemMapper.Map(detail);

                    activeProblem.DxTileConfigurationId = GetDxTileConfigurationId(objectContext, detail.Code10, dstConfigIds);

                    // Current persistent note for the problem's grouping on the visit date. If one
                    // exists, its HTML body becomes ProblemStory; otherwise the mapped value
                    // stays.
                    var replaceNote = _persistentNoteService.CurrentPersistentNote(objectContext, patientId, detail.GroupingUid, Guid.Empty, visitDate);

                    if (replaceNote != null)
                    {
                        activeProblem.ProblemStory = StringConverts.BodyOnly(replaceNote.NotesHTML);
                    }

                    // PatientProblemDiagnosisHistory
                    activeProblem.ReasonForDeleteRequired = !problemDiagnosisUtility.CanModifyHistory(detail);


                    // ReasonForDeleteRequired, set just above, is true when the history cannot
                    // simply be rolled back, which is the same test DeleteActiveProblem uses to
                    // choose its branch. Visit-specific fields are filled only when the visit
                    // exists.
                    if (visit != null)
                    {
                        if (visit.IsCompleted)
                        {
                            activeProblem.IsCompleteNote = true;
                            activeProblem.CurrentAssessment.ReadOnly = true;
                            activeProblem.CurrentDxPlan.ReadOnly = true;
                        }

                        // Exact Code10 match. A problem with no diagnosis on this visit keeps
                        // empty current text and no VisitDiagnosisId.
                        var visitDx = FindVisitDx(detail.Code10, visit);

                        if (visitDx != null)
                        {
                            activeProblem.VisitDiagnosisId = visitDx.VisitDiagnosisUid;
                            activeProblem.CurrentAssessment.Pk = visitDx.VisitDiagnosisUid;
                            activeProblem.CurrentDxPlan.Pk = visitDx.VisitDiagnosisUid;

                            if (!string.IsNullOrEmpty(visitDx.NotesHTML))
                            {
                                activeProblem.CurrentAssessment.Text = StringConverts.BodyOnly(visitDx.NotesHTML);
                            }
                            else
                            {
                                activeProblem.CurrentAssessment.Text = PlainToHTML(visitDx.Notes);
                            }

                            activeProblem.CurrentDxPlan.Text = StringConverts.BodyOnly(visitDx.DxPlanHTML);

                            // The HCC value is copied only when the nullable field has a value;
                            // otherwise the mapped default remains.
                            if (visitDx.HccCommunityFactorsNull != null)
                            {
                                activeProblem.HCCDiseaseDSTValue = visitDx.HccCommunityFactors;
                            }
                        }

                        //IMP:: Note for previous assessment/plan

                        PopulatePreviousData(objectContext, visit, restrictedVisitUids, detail.Code10, activeProblem, fetchLimit);
                        fetchLimit++;
                    }

                    activeProblemList.Add(activeProblem);
                }

            }

            result.ActiveProblemItems = activeProblemList.ToArray();

            // Computed once for the patient and visit after the item loop. A null report leaves
            // all HCC totals and ReportYear at their defaults.
            var hccResult = _hccDiseaseService.HCCResultReport(objectContext, restrictedVisitUids, patientId, visitId, visitDate, showHccModelCat);

            if (hccResult != null)
            {
                result.HCCDiseaseTotal = (decimal)hccResult.HCCDiseaseTotal.CurrentYear.Value;
                result.HccCategoryTotal = hccResult.HCCDiseaseTotal.CurrentYear.HccCategoryTotal;
                result.HCCActiveHistoryTotal = (decimal)hccResult.HCCDiseaseTotal.ActiveHistory.Value;
                result.HccActiveHistoryCategoryTotal = hccResult.HCCDiseaseTotal.ActiveHistory.HccCategoryTotal;
                result.ReportYear = hccResult.ReportYear;
            }

            return CommandResult.Success<ActiveProblemDto>(result);
        }

        /// <summary>
        /// Removes a problem entry. When ProblemDiagnosisUtility allows the history to be modified,
        /// the most recent history item is rolled back and an empty DTO is returned. Otherwise a
        /// non-empty reason is required, the row is marked deleted, and the mapped result is
        /// returned. After saving, any matching diagnosis on the visit is removed through the note
        /// business object server and saved in a separate SaveChanges.
        /// </summary>
        public CommandResult<ActiveProblemItemDto> DeleteActiveProblem(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, ActiveProblemDeleteItemDto deleteProblem)
        {
            NeoDate visitDate = NeoDate.Today;

            var visit = objectContext.GetObject<Visit>(visitId);
            if (visit != null)
            {
                visitDate = visit.VisitDate;
            }
            var problemDiagnosisUtil = new ProblemDiagnosisUtility(patientId, visitId, visitDate, objectContext, user);

            var patientPDHistory = objectContext.GetObject<PatientProblemDiagnosisHistory>(deleteProblem.Pk);

            if (patientPDHistory == null || patientPDHistory.PatientUid != patientId)
            {
                return CommandResult.Failure<ActiveProblemItemDto>($"active problem Pk is invalid");
            }

            // The codes are captured before the rollback or delete changes the row, because they
            // are needed afterwards to find the visit diagnosis.
            string visitDXCode9 = patientPDHistory.Code9;
            string visitDXCode10 = patientPDHistory.Code10;

            PatientProblemDiagnosisHistory diagnosis = null;
            //if last entry is the current one then we will rollback 
            if (problemDiagnosisUtil.CanModifyHistory(patientPDHistory))
            {
                problemDiagnosisUtil.DeleteRollbackMostRecentHistoryItem(patientPDHistory);
            }
            else
            { // otherwise mark as deleted

                // The reason arrives as HTML and is reduced to text. An empty result fails before
                // any change is saved.
                string cleanText = StringConverts.ConvertHtmlToText(deleteProblem.ReasonForDelete);

                if (string.IsNullOrEmpty(cleanText))
                {
                    return CommandResult.Failure<ActiveProblemItemDto>($"Reason For Delete cannot be empty; it is required.");
                }

                // Replace removes every CRLF, not only the trailing one: "line1\r\nline2\r\n"
                // becomes "line1line2". Text that does not end with CRLF keeps its inner line
                // breaks.
                if (cleanText.EndsWith("\r\n"))
                {
                    cleanText = cleanText.Replace("\r\n", "");
                }

                diagnosis = problemDiagnosisUtil.MarkAsDeleted(patientPDHistory, cleanText);
            }

            //save any pending changes.
            objectContext.SaveChanges(true, 30);

            //delete associated visit dx.
            var dxInVisit = visit?.FindVisitDiagnosis(visitDXCode9, visitDXCode10);
            // A missing visit yields null through the null-conditional, so no diagnosis is
            // removed. The history change is already saved at this point, so a failure in RemoveDx
            // does not undo it.
            if (dxInVisit != null)
            {
                // Blocks on the RemoveDx task before saving the removal.
                var dxDto = _nbos.RemoveDx(dxInVisit, user,
                                    visit, null).Result;

                //save any pending changes.
                objectContext.SaveChanges(true, 30);
            }

            var returnResult = new ActiveProblemItemDto();

            // diagnosis stays null on the rollback path, so the caller then gets an empty
            // ActiveProblemItemDto.
            if (diagnosis != null)
            {
                returnResult = _activeProblemItemMapper.Map(diagnosis);
            }

            return CommandResult.Success<ActiveProblemItemDto>(returnResult);
        }

        /// <summary>
        /// Sets the status on the caller's DTO in place and delegates. The resolved status is saved
        /// like any other edit, and the caller's object is left modified.
        /// </summary>
        public CommandResult<ActiveProblemItemDto> ResolvedActiveProblem(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, ActiveProblemItemDto activeProblem)
        {

            activeProblem.ProblemStatus.ProblemStatusId = SystemGuid.ProblemDiagnosisStatusResolved;

            return this.EditActiveProblem(user, objectContext, patientId, visitId, activeProblem);
        }

        /// <summary>
        /// Applies changes from the DTO to a problem's history through ProblemDiagnosisUtility.
        /// Each field is compared with the row as originally loaded. Each update call receives the
        /// row returned by the previous one, so several changes chain onto the latest history row.
        /// The problem story is updated or added through PersistentNoteHistoryUtility. SaveChanges
        /// runs only when something differed. The result is mapped from the last returned row
        /// together with the current story.
        /// </summary>
        public CommandResult<ActiveProblemItemDto> EditActiveProblem(CurrentUserDto user, ObjectContext objectContext, Guid patientId, Guid visitId, ActiveProblemItemDto activeProblem)
        {
            NeoDate visitDate = NeoDate.Today;

            var visit = objectContext.GetObject<Visit>(visitId);
            if (visit != null)
            {
                visitDate = visit.VisitDate;
            }

            var problemDiagnosisUtility = new ProblemDiagnosisUtility(patientId, visitId, visitDate, objectContext, user);
            problemDiagnosisUtility.GetCurrentListWithFilter(new PatientMedicalHxFilterCriteria(), visitDate);

            //load persistent note history

            objectContext.GetObjects("LoadActiveProblemPersistentNoteData",
                                        new object[] {
                                            "@patientUid", patientId.ToString()
                                        });
            PatientPersistentNoteHistory replaceNote = null;

            var patientPDHistory = objectContext.GetObject<PatientProblemDiagnosisHistory>(activeProblem.Pk);

            if (patientPDHistory == null || patientPDHistory.PatientUid != patientId)
            {
                return CommandResult.Failure<ActiveProblemItemDto>($"active problem Pk is invalid");
            }

            PatientProblemDiagnosisHistory diagnosis = patientPDHistory;

            // Fetched before any change, so the story comparison below uses the note as of the
            // visit date.
            replaceNote = _persistentNoteService.CurrentPersistentNote(objectContext, patientId, patientPDHistory.GroupingUid, Guid.Empty, visitDate);

            bool needsSave = false;

            if (activeProblem.ProblemStatus.ProblemStatusId != patientPDHistory.ProblemStatusUid)
            {
                needsSave = true;

                // Update Status
                diagnosis = problemDiagnosisUtility.UpdateProblemStatus(diagnosis, activeProblem.ProblemStatus.ProblemStatusId);
            }

            // A stored null Value is compared as an empty string, so an empty DTO value against a
            // null stored value does not count as a change. A change in Date alone is not
            // detected.
            if (activeProblem.ResolvedTimeFrame.Id != patientPDHistory.ResolvedTimeFrame.TimeFrameUid ||
                    activeProblem.ResolvedTimeFrame.Value != (patientPDHistory.ResolvedTimeFrame.Value == null ? string.Empty : patientPDHistory.ResolvedTimeFrame.Value))
            {
                needsSave = true;

                var resolvedTimeFrameProperties = new InitTimeFrameProperties
                {

                    TimeFrameId = activeProblem.ResolvedTimeFrame.Id,
                    TimeFrameValue = activeProblem.ResolvedTimeFrame.Value,
                    TimeFrameDate = activeProblem.ResolvedTimeFrame.Date
                };

                diagnosis = problemDiagnosisUtility.UpdateResolvedTimeFrame(diagnosis, resolvedTimeFrameProperties);
            }


            // Same comparison rule as for the resolved time frame.
            if (activeProblem.OnsetTimeFrame.Id != patientPDHistory.OnsetTimeFrame.TimeFrameUid ||
                    activeProblem.OnsetTimeFrame.Value != (patientPDHistory.OnsetTimeFrame.Value == null ? string.Empty : patientPDHistory.OnsetTimeFrame.Value))
            {
                needsSave = true;

                var onsetTimeFrameProperties = new InitTimeFrameProperties
                {

                    TimeFrameId = activeProblem.OnsetTimeFrame.Id,
                    TimeFrameValue = activeProblem.OnsetTimeFrame.Value,
                    TimeFrameDate = activeProblem.OnsetTimeFrame.Date
                };

                diagnosis = problemDiagnosisUtility.UpdateOnsetTimeFrame(diagnosis, onsetTimeFrameProperties);
            }


            if (activeProblem.Notes != patientPDHistory.Notes)
            {
                needsSave = true;

                // The note is stored as plain text converted from the DTO's HTML.
                diagnosis = problemDiagnosisUtility.UpdateNotes(diagnosis, StringConverts.ConvertHtmlToText(activeProblem.Notes));
            }


            if (activeProblem.DSMAxis != patientPDHistory.DSMAxis)
            {
                needsSave = true;

                diagnosis = problemDiagnosisUtility.UpdateDSMAxis(diagnosis, activeProblem.DSMAxis);
            }

            // IMP:: Update Provider
            if (activeProblem.ProviderId != patientPDHistory.ProviderUid)
            {
                needsSave = true;

                // A null ProviderId clears the provider by passing Guid.Empty.
                diagnosis = activeProblem.ProviderId.HasValue ? problemDiagnosisUtility.UpdateProvider(diagnosis, activeProblem.ProviderId.Value) : problemDiagnosisUtility.UpdateProvider(diagnosis, Guid.Empty);
            }

            // An empty story leaves the existing note untouched and never clears it. An existing
            // note is updated only when its HTML differs. A new ProblemStory note is added under
            // the problem's grouping when none exists.
            if (!string.IsNullOrEmpty(activeProblem.ProblemStory))
            {
                PersistentNoteHistoryUtility persistentNoteHistoryUtility = new PersistentNoteHistoryUtility(patientId, visitDate, objectContext);

                if (replaceNote != null && replaceNote.NotesHTML != activeProblem.ProblemStory)
                {
                    needsSave = true;
                    replaceNote = persistentNoteHistoryUtility.UpdateNotesHTML(replaceNote, activeProblem.ProblemStory);
                }
                else if (replaceNote == null)
                {
                    needsSave = true;
                    replaceNote = persistentNoteHistoryUtility.AddPersistentNote(PatientPersistentNoteHistoryBase.DataTypeIds.ProblemStory,
                                                            patientPDHistory.GroupingUid, Guid.Empty, activeProblem.ProblemStory);
                }
            }

            //IMP:: Save Any Pending Changes

            if (needsSave)
            {
                objectContext.SaveChanges(true, 30);
            }

            // diagnosis starts as the loaded row and is replaced by each update's return value, so
            // the second mapping normally supersedes the first. The first only matters if an
            // update returned null.
            var returnResult = _activeProblemItemMapper.Map(patientPDHistory);

            if (diagnosis != null)
            {
                returnResult = _activeProblemItemMapper.Map(diagnosis);
            }

            // The story returned is the note's HTML body, whether the note was unchanged, updated
            // or just added.
            if(replaceNote != null)
            {
                returnResult.ProblemStory = StringConverts.BodyOnly(replaceNote.NotesHTML);
            }

            return CommandResult.Success<ActiveProblemItemDto>(returnResult);
        }

    }
}
