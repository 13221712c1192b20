/*
 * Serves a decision-support screen for one visit: it reads recent observations with their goals,
 * current and outstanding orders, and writes assessment, plan, problem-story, goal, intervention
 * and goal-review text against one diagnosis. Reads run named database commands whose scalar
 * result is an XML fragment, which is wrapped in an ArrayOf root and deserialized into a DTO list.
 * Writes first go through FindCreateVisitDiagnosis, which checks the visit and the dx tile
 * configuration, attaches missing diagnoses to the visit, and fills the instance lists that the
 * caller then updates. When the configuration enables auto-sync, active history diagnoses within
 * its code range are pulled in alongside the requested one, so one edit reaches all of them. The
 * configuration values, the LOINC group list and the diagnosis lists live in instance fields, so
 * each public method that reads them loads them first within the same call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using AppService.Core.Models.Constants;
using AppService.Core.Models.FND.DST;
using AppService.Core.Models.FND.FndPatientCarePlan;
using AppService.Core.Models.FND.FndProcedureNote;
using AppService.Core.Models.FND.FndVisitProcedure;
using AppService.Core.Models.FND.History;
using AppService.Core.Models.Patients;
using AppService.Core.Models.Security;
using AppService.Core.Models.Users.Settings;
using AppService.Frameworks;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using FrameworkBO.MobileLogging;
using FrameworkBO.Server.FND;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Framework;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using cyviRix.Prm.BusinessObject.NonEntityObjects.ProblemDiagnosis;
using static cyviRix.Prm.BusinessObject.NonEntityObjects.StringConverts;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Database;
using Neo.Extensions;

namespace FrameworkBO.Server.FND
{
    public class DSTService : IDSTService
    {
        /// <summary>
        /// Used only by the goal, intervention and goal-review updates, to record a per-item
        /// failure before its description is folded into the returned error message.
        /// </summary>
        private readonly IMobileLog _logger = MobileLogger.Current;

        /// <summary>
        /// _ppdhMapper turns history entries into DxDto, both for the auto-sync list and for
        /// GetDstDxTextDto; _diagnosisMapper turns a visit diagnosis found by Pk into the DxDto
        /// that FindCreateVisitDiagnosis works with.
        /// </summary>
        private readonly IAutoTypeMapper<PatientProblemDiagnosisHistory, DxDto> _ppdhMapper;
        private readonly IAutoTypeMapper<VisitDiagnosis, DxDto> _diagnosisMapper;
        private readonly IPersistentNoteService _persistentNoteService;
        private readonly cyviRix.FrameworkBO.Interfaces.FND.IFndCarePlanService _fndCarePlanService;
        private readonly IActiveProblemService _activeProblemService;
        private readonly cyviRix.FrameworkBO.Interfaces.FND.IFndVisitCommentService _visitCommentService;
        private readonly IFndVisitProcedureService _fndVisitProcedureService;
        private readonly cyviRix.FrameworkBO.Interfaces.FND.IFndProcedureNoteService _fndProcedureNoteService;
        /// <summary>
        /// Checks an ICD-10 code against rangeSpecification; it decides both which history
        /// diagnoses are synced and which outstanding orders are returned.
        /// </summary>
        private readonly cyviRix.FrameworkBO.Interfaces.FND.IDiagnosisValidator _diagnosisValidator;

        /// <summary>
        /// Visit diagnoses the current write targets. FindCreateVisitDiagnosis replaces it with an
        /// empty list on every call, even one that then fails, and GetCurrentOutStandingOrders
        /// replaces it with the requested diagnosis plus synced matches.
        /// </summary>
        private List<VisitDiagnosis> visitDiagnosisList = new List<VisitDiagnosis>();
        /// <summary>
        /// History entries picked up by auto-sync. When non-empty, UpdateProblemStory and the goal,
        /// intervention and review updates act on these entries instead of the single one the
        /// caller named.
        /// </summary>
        private List<PatientProblemDiagnosisHistory> patientProblemDiagnosisHistoryList = new List<PatientProblemDiagnosisHistory>();
        /// <summary>
        /// Observation items tagged with LOINC group ids, replaced by each
        /// PopulateObservationGroupList call. compareObservationItemIds reads it, so it has to be
        /// loaded before any goal lookup.
        /// </summary>
        private IList<SearchDtsObservationItemsLOINCDto> observationLOINCList;
        /// <summary>
        /// Active history diagnoses as of the visit date, loaded only when auto-sync is on.
        /// AddPPDHToDxList iterates it, so GetPatientProblemDiagnosisHistory has to run first in
        /// the same call.
        /// </summary>
        private IEntityObjectList<PatientProblemDiagnosisHistory> ppdhList;
        /// <summary>
        /// rangeSpecification and autoSyncDxs are copied from the dx tile configuration by
        /// IsDxTileConfiguration; a failed lookup leaves the previous values in place. Because all
        /// of this state lives on the instance, overlapping calls on one instance would see each
        /// other's values.
        /// </summary>
        private string rangeSpecification = string.Empty;
        private bool autoSyncDxs;

        public DSTService(IAutoTypeMapper<PatientProblemDiagnosisHistory, DxDto> ppdhMapper,
            IAutoTypeMapper<VisitDiagnosis, DxDto> diagnosisMapper,
            IPersistentNoteService persistentNoteService,
            cyviRix.FrameworkBO.Interfaces.FND.IFndCarePlanService fndCarePlanService,
            IActiveProblemService activeProblemService,
            cyviRix.FrameworkBO.Interfaces.FND.IFndVisitCommentService visitCommentService,
            IFndVisitProcedureService fndVisitProcedureService,
            cyviRix.FrameworkBO.Interfaces.FND.IFndProcedureNoteService fndProcedureNoteService,
            cyviRix.FrameworkBO.Interfaces.FND.IDiagnosisValidator diagnosisValidator)
        {
            _ppdhMapper = ppdhMapper;
            _diagnosisMapper = diagnosisMapper;
            _persistentNoteService = persistentNoteService;
            _fndCarePlanService = fndCarePlanService;
            _activeProblemService = activeProblemService;
            _visitCommentService = visitCommentService;
            _fndVisitProcedureService = fndVisitProcedureService;
            _fndProcedureNoteService = fndProcedureNoteService;
            _diagnosisValidator = diagnosisValidator;
        }

        /// <summary>
        /// Deserializes the whole document into a List&lt;T&gt;. By default XmlSerializer expects
        /// the root of a List&lt;T&gt; to be named ArrayOf followed by T's type name, which is why
        /// every caller wraps the command's fragment in exactly that root; an empty root yields an
        /// empty list.
        /// </summary>
        private List<T> DeserializeParams<T>(XDocument doc)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<T>));
            using (XmlReader reader = doc.CreateReader())
            {
                var res = serializer.Deserialize(reader);
                reader.Close();
                return (List<T>)res;
            }
        }

        /// <summary>
        /// Returns the first of the patient's goals whose item shares a LOINC group with the given
        /// item, so a goal set on one member of a group applies to the others. Without a match it
        /// returns a new, empty DTO rather than null, so callers read its fields directly.
        /// </summary>
        private FndObservationGoalDto GetObservationGoal(Guid observationItemUid, IList<FndObservationGoalDto> patientObservationGoals)
        {
            return patientObservationGoals.ToList()
                .FirstOrDefault(obsGoal => compareObservationItemIds(obsGoal.ObservationItemUid, observationItemUid)) ?? new FndObservationGoalDto();
        }

        /// <summary>
        /// Two ids match when some LOINC group in observationLOINCList contains both. An id absent
        /// from the list matches nothing, not even an equal id. Example: with rows (A, group 1),
        /// (B, group 1), (C, group 2), A matches B and itself, but A doesn't match C.
        /// </summary>
        private bool compareObservationItemIds(Guid obsItemOne, Guid obsItemTwo)
        {
            return observationLOINCList.ToList().GroupBy(g => g.LOINCGroupId)
                .Any(x => x.ToList().Any(y1 => y1.ObservationItemUid == obsItemOne) &&
                          x.ToList().Any(y2 => y2.ObservationItemUid == obsItemTwo));
        }

        private int compareToOrderObservation(Guid obsItemOne, Guid obsItemTwo)
        {
            return 0;
        }

        /// <summary>
        /// When the visit or its patient is missing, the caller gets a PatientInfo with default
        /// values. When the person has no birthdate, DOB keeps its default value.
        /// </summary>
        private PatientInfo SetPatientInfo(Neo.Core.ObjectContext objectContext, Guid visitUid)
        {
            PatientInfo patientInfo = new PatientInfo();
            Visit visit = objectContext.GetObject<Visit>(visitUid);
            if (visit != null && visit.Patient != null)
            {
                
                patientInfo.FullName = visit.Patient.Person.FullName;
                patientInfo.Age = visit.Patient.Person.Age;
                patientInfo.Gender = visit.Patient.Person.Gender?.Name;
                if (visit.Patient.Person.Birthdate != null)
                {
                    patientInfo.DOB = (DateTime)visit.Patient.Person.Birthdate;
                }
            }

            return patientInfo;
        }

        private IList<FndObservationGoalDto> GetPatientObservationGoals(Neo.Core.ObjectContext oc, Guid patientUid, Guid visitUid, IList<Guid> restrictedVisitUids)
        {
            return _fndCarePlanService.GetFndObservationGoals(oc, patientUid, visitUid, restrictedVisitUids);
        }

        /// <summary>
        /// Runs LoadRelatedObservationItemsViaLOINC and replaces observationLOINCList with its
        /// rows. GetObservation passes an empty item list with the config id;
        /// PopulateFndObservationGoalDto passes a semicolon-terminated list of item uids with
        /// Guid.Empty.
        /// </summary>
        private void PopulateObservationGroupList(Neo.Core.ObjectContext objectContext, string listItemObservationUid, Guid dstConfigId)
        {
            DbObjectContextCommand command = new DbObjectContextCommand("LoadRelatedObservationItemsViaLOINC");
            command.AddParameter("@listItemObservationUid", listItemObservationUid);
            command.AddParameter("@dstConfigId", dstConfigId);
            var txt1 = objectContext.ExecuteScalar(command) as string;
            var obj1 = "ArrayOfSearchDtsObservationItemsLOINCDto";
            // A null scalar concatenates as an empty string, giving an empty root element and
            // therefore an empty list rather than a parse error.
            XDocument doc = XDocument.Parse("<" + obj1 + ">" + txt1 + "</" + obj1 + ">");
            observationLOINCList = this.DeserializeParams<SearchDtsObservationItemsLOINCDto>(doc);
        }

        /// <summary>
        /// Returns the first diagnosis on the visit whose Code10 equals the given code ignoring
        /// case, so 'e11.9' finds 'E11.9'. Diagnoses with no Code10 are skipped; an empty code or
        /// no match gives null.
        /// </summary>
        private VisitDiagnosis FindVisitDx(Visit visit, string icd10Code)
        {
            if (!string.IsNullOrEmpty(icd10Code))
            {
                foreach (VisitDiagnosis vD in ((VisitBase)visit).VisitDiagnosisVisit)
                {
                    if (((VisitDiagnosisBase)vD).Code10?.ToUpper().Equals(icd10Code.ToUpper()) == true)
                        return vD;
                }
            }

            return null;
        }

        /// <summary>
        /// Puts the requested diagnosis, plus synced history diagnoses under auto-sync, on the
        /// visit, then collects their VisitDiagnosis records into visitDiagnosisList. Returns an
        /// empty string on success or the error text otherwise; the public write methods turn any
        /// non-empty result into a failure. shouldRunDrugScreening becomes true only when at least
        /// one diagnosis is sent to AddDxs.
        /// </summary>
        private string FindCreateVisitDiagnosis(Neo.Core.ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user, Guid dstConfigId, DstDxTextDto dxTextDto, out bool shouldRunDrugScreening)
        {
            shouldRunDrugScreening = false;
            Visit visit = objectContext.GetObject<Visit>(dxTextDto.VisitId);
            // Both lists are reset before validation, so a failed call leaves them empty instead
            // of holding a previous call's entries.
            visitDiagnosisList = new List<VisitDiagnosis>();
            patientProblemDiagnosisHistoryList = new List<PatientProblemDiagnosisHistory>();
            if (visit == null)
            {
                return "invalid VisitUid";
            }
            else if (visit.IsCompleted)
            {
                return "cannot update a completed visit";
            }
            else if (!IsDxTileConfiguration(objectContext, dstConfigId))
            {
                return "cannot find dx tile configuration";
            }
            else
            {
                // autoSyncDxs and rangeSpecification were just set by the IsDxTileConfiguration
                // check; when syncing, ppdhList must be loaded here before AddPPDHToDxList reads
                // it.
                if (autoSyncDxs)
                {
                    GetPatientProblemDiagnosisHistory(objectContext, visit, restrictedVisitUids, user);
                }

                // When the caller sent only a Pk, the Dx is rebuilt from that visit diagnosis, but
                // only if it belongs to this visit; a diagnosis from another visit or an unknown
                // Pk leaves Dx null, and the call fails as 'invalid Dx'.
                if (dxTextDto.Dx == null)
                {
                    VisitDiagnosis vd = null;
                    if (dxTextDto.Pk != Guid.Empty)
                    {
                        vd = ((GeneralObject)visit).Context.GetObject<VisitDiagnosis>(dxTextDto.Pk);
                    }
                    if (vd != null && vd.VisitUid == ((VisitBase)visit).VisitUid)
                    {
                        dxTextDto.Dx = _diagnosisMapper.Map(vd);
                    }
                }

                // currently we only allow update of one dx
                var dxs = new List<DxDto>();
                // A null Dx is rejected here, because the loops below read dx.Code10 without a null
                // check.
                if (dxTextDto.Dx == null)
                {
                    return "invalid Dx";
                }
                dxs.Add(dxTextDto.Dx);
                if (autoSyncDxs)
                {
                    AddPPDHToDxList(dxs);
                }

                // First pass: every code not yet on the visit is collected and sent to AddDxs in
                // one call. Entries with an empty Code10 are skipped here and in the second pass.
                var toAssignDxs = new List<DxDto>();
                foreach (var dx in dxs)
                {
                    if (!string.IsNullOrEmpty(dx.Code10) && FindVisitDx(visit, dx.Code10) == null)
                    {
                        toAssignDxs.Add(dx);
                    }
                }

                if (toAssignDxs.Count > 0)
                {
                    // AddDxs is waited on synchronously through Result, so its task has finished
                    // before the lookup pass below runs.
                    var val = _activeProblemService.AddDxs(user, objectContext, visit.PersonUid, ((VisitBase)visit).VisitUid, toAssignDxs, false).Result;

                    shouldRunDrugScreening = true;
                }

                // Second pass looks each code up on the visit again, so visitDiagnosisList holds
                // the records the visit has after AddDxs; a code still missing is left out without
                // an error.
                foreach (var dx in dxs)
                {
                    if (!string.IsNullOrEmpty(dx.Code10))
                    {
                        VisitDiagnosis vD = FindVisitDx(visit, dx.Code10);
                        if (vD != null)
                        {
                            visitDiagnosisList.Add(vD);
                        }
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Adds a DxDto for every entry in ppdhList that is neither a patient problem nor patient
        /// input, has an ICD-10 code, and lies in the configured range, and records the same entry
        /// in patientProblemDiagnosisHistoryList. Needs ppdhList and rangeSpecification loaded
        /// beforehand.
        /// </summary>
        private void AddPPDHToDxList(IList<DxDto> dxs)
        {
            foreach (PatientProblemDiagnosisHistory ppdh in ppdhList)
            {
                if (!ppdh.IsPatientProblem && !ppdh.IsPatientInput && !string.IsNullOrEmpty(ppdh.Code10)
                    && _diagnosisValidator.IsDiagnosisCodeInRange(rangeSpecification, ppdh.Code10))
                {
                    DxDto dx = _ppdhMapper.Map(ppdh);
                    dxs.Add(dx);
                    patientProblemDiagnosisHistoryList.Add(ppdh);
                }
            }
        }

        /// <summary>
        /// Loads history diagnoses into ppdhList as of the visit date, starting from the default
        /// filter and narrowing it to active entries in to-date mode, scoped by the restricted
        /// visit uids and the user.
        /// </summary>
        private void GetPatientProblemDiagnosisHistory(Neo.Core.ObjectContext objectContext, Visit visit, List<Guid> restrictedVisitUids, CurrentUserDto user)
        {
            PatientMedicalHxFilterCriteria filterCriteria = new PatientMedicalHxFilterCriteria();
            filterCriteria.SetAsDefaultFilter();
            filterCriteria.ShowOnlyActive = true;
            filterCriteria.MedicalHistoryMode = MedicalHistoryModeType.ToDate;
            var utility = new ProblemDiagnosisUtility(visit.PersonUid, ((VisitBase)visit).VisitUid,
                ((VisitBase)visit).VisitDate, objectContext, restrictedVisitUids, user);

            ppdhList = utility.GetCurrentListWithFilter(filterCriteria, ((VisitBase)visit).VisitDate);
        }

        /// <summary>
        /// Looks up the ListDxTileConfiguration whose DxTileConfigurationUid equals dstConfigId. On
        /// a hit it copies Range and AutoSyncDxs into the instance fields and returns true; on a
        /// miss it returns false and leaves the fields unchanged.
        /// </summary>
        private bool IsDxTileConfiguration(Neo.Core.ObjectContext objectContext, Guid dstConfigId)
        {
            FetchSpecification spec = new FetchSpecification(typeof(ListDxTileConfiguration));
            DynamicQualifier q = new DynamicQualifier();
            q.AppendCondition("DxTileConfigurationUid", dstConfigId);
            spec.Qualifier = q.Qualifer;
            ListDxTileConfiguration li = objectContext.GetObject<ListDxTileConfiguration>(spec);
            if (li != null)
            {
                rangeSpecification = li.Range;
                autoSyncDxs = li.AutoSyncDxs;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Chooses which history entries a goal, intervention or review update applies to. With
        /// nothing synced it returns only the uid passed in; otherwise it returns every synced uid,
        /// which need not include that one. Example: no sync gives [X]; synced entries P and Q give
        /// [P, Q].
        /// </summary>
        private IList<Guid> GetSyncPatientProblemDiagnoisisUids(Guid patientProblemDiagnoisisUid)
        {
            List<Guid> result = new List<Guid>();
            if (patientProblemDiagnosisHistoryList.Count == 0)
            {
                result.Add(patientProblemDiagnoisisUid);
            }
            else
            {
                foreach (PatientProblemDiagnosisHistory ppdh in patientProblemDiagnosisHistoryList)
                {
                    result.Add(ppdh.PatientProblemDiagnosisHistoryUid);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a request whose Dx comes from the given history entry, so
        /// FindCreateVisitDiagnosis can put that diagnosis on the visit before care plan text is
        /// saved for it.
        /// </summary>
        private DstDxTextDto GetDstDxTextDto(Neo.Core.ObjectContext oc, Guid patientProblemDiagnosisUid)
        {
            DstDxTextDto dxTextDto = new DstDxTextDto();

            PatientProblemDiagnosisHistory ppdh = oc.GetObject<PatientProblemDiagnosisHistory>(patientProblemDiagnosisUid);
            dxTextDto.Dx = _ppdhMapper.Map(ppdh);

            return dxTextDto;
        }

        #region DSTService interface methods

        /// <summary>
        /// Returns the most recent observations per item as of the visit date, each with its goal,
        /// unit, abnormal flag and a trend of up to four values, sorted with valued results first.
        /// An unknown patient or visit fails before any command runs.
        /// </summary>
        public CommandResult<IList<DstObservationDto>> GetObservation(Neo.Core.ObjectContext objectContext, Guid patientId, Guid visitId, List<Guid> restrictedVisitUids, Guid dstConfigId)
        {
            List<DstObservationDto> result = new List<DstObservationDto>();
            Patient patient = objectContext.GetObject<Patient>(patientId);
            if (patient == null)
            {
                return CommandResult.Failure<IList<DstObservationDto>>("patientId is invalid");
            }

            Visit visit = objectContext.GetObject<Visit>(visitId);
            if (visit == null)
            {
                return CommandResult.Failure<IList<DstObservationDto>>("visitId is invalid");
            }

            DbObjectContextCommand command = new DbObjectContextCommand("LoadMostRecentObservationsFor_DST");
            command.AddParameter("@patientUid", patientId);
            command.AddParameter("@dstConfigId", dstConfigId);
            command.AddParameter("@asOfDate", ((VisitBase)visit).VisitDate);
            var txt1 = objectContext.ExecuteScalar(command) as string;
            var obj1 = "ArrayOfSearchDtsObservationDto";
            XDocument doc = XDocument.Parse("<" + obj1 + ">" + txt1 + "</" + obj1 + ">");
            var observationList = this.DeserializeParams<SearchDtsObservationDto>(doc);

            // Has to run before the loop below, because GetObservationGoal matches goals through
            // the LOINC groups this loads.
            PopulateObservationGroupList(objectContext, string.Empty, dstConfigId);

            IList<FndObservationGoalDto> observationGoals = GetPatientObservationGoals(objectContext, patientId, visitId, restrictedVisitUids);
            // observationItemUid, index, trend and newItem carry state across rows: rows for one
            // item must arrive consecutively, each change of item flushes the previous entry, and
            // an item that reappears after another becomes a second entry.
            Guid observationItemUid = Guid.Empty;
            int index = 0;
            // The group's first row goes to slot 0 and later rows to slots 1 to 3; a fifth row for
            // one item would index past the array and throw.
            DstObservationValueDto[] trend = new DstObservationValueDto[4];
            DstObservationDto newItem = null;
            observationList.ForEach(x =>
            {
                if (observationItemUid != x.ObservationItemUid)
                {
                    if (newItem != null)
                    {
                        newItem.Trend = trend;
                        result.Add(newItem);
                    }

                    index = 0;
                    observationItemUid = x.ObservationItemUid;
                    trend = new DstObservationValueDto[4];
                    // An item's first row serves both as its Result and as trend[0].
                    trend[index] = new DstObservationValueDto()
                    {
                        Value1 = x.Value1,
                        Value2 = x.Value2
                    };

                    newItem = new DstObservationDto()
                    {
                        Pk = x.ObservationItemUid,
                        Goal = GetObservationGoal(x.ObservationItemUid, observationGoals),
                        ObservationName = x.ObservationName,
                        UnitOfMeasure = ListObservationItem.GetUnitOfMeasure(x.ObservationItemUid),
                        IsBloodPressure = x.IsBloodPressure,
                        IsVitals = x.IsVitals,
                        Result = new DstObservationValueDto()
                        {
                            Value1 = x.Value1,
                            Value2 = x.Value2
                        },
                        PerformDate = x.PerformDate,
                        AbnormalFlagCode = ObservationValue.GetAbnormalFlag(x.AbnormalFlagCode)
                    };

                    index++;
                }
                else
                {
                    trend[index] = new DstObservationValueDto()
                    {
                        Value1 = x.Value1,
                        Value2 = x.Value2
                    };
                    index++;
                }
            });

            // The loop only flushes an entry when the next item starts, so the last item is added
            // here; with no rows, newItem stays null and the result is empty.
            if (newItem != null)
            {
                newItem.Trend = trend;
                result.Add(newItem);
            }

            // Entries with a Value1 come first, each group ordered by name; see
            // SortObservationResultsComparer.
            result.Sort(new SortObservationResultsComparer());
            return CommandResult.Success((IList<DstObservationDto>)result);
        }

        /// <summary>
        /// Loads current orders for a visit diagnosis and, under auto-sync, for synced history
        /// diagnoses already on the same visit, then enriches each order with demographics, dx
        /// associations, templates, dynamic procedure notes and vaccine type.
        /// </summary>
        public CommandResult<List<OrderServiceDetailDto>> GetCurrentOutStandingOrders(Neo.Core.ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user, TokenType currentUserTokenType, CurrentUserDPNSettingsDto userSettings, Guid dstConfigId, Guid visitDiagnosisId)
        {
            List<OrderServiceDetailDto> result = new List<OrderServiceDetailDto>();
            VisitDiagnosis visitDiagnosis = objectContext.GetObject<VisitDiagnosis>(visitDiagnosisId);
            if (visitDiagnosis == null)
            {
                return CommandResult.Failure<List<OrderServiceDetailDto>>("visitDiagnosisId is invalid");
            }
            else if (!IsDxTileConfiguration(objectContext, dstConfigId))
            {
                return CommandResult.Failure<List<OrderServiceDetailDto>>("cannot find dx tile configuration");
            }
            else
            {
                // dxs starts empty, so only synced history diagnoses are matched against the
                // visit; the requested diagnosis goes straight into visitDiagnosisList below.
                List<DxDto> dxs = new List<DxDto>();
                if (autoSyncDxs)
                {
                    GetPatientProblemDiagnosisHistory(objectContext, ((VisitDiagnosisBase)visitDiagnosis).Visit, restrictedVisitUids, user);
                    AddPPDHToDxList(dxs);
                }

                visitDiagnosisList = new List<VisitDiagnosis>();
                visitDiagnosisList.Add(visitDiagnosis);

                foreach (DxDto dx in dxs)
                {
                    VisitDiagnosis vd = FindVisitDx(((VisitDiagnosisBase)visitDiagnosis).Visit, dx.Code10);
                    if (vd != null)
                    {
                        visitDiagnosisList.Add(vd);
                    }
                }

                // Builds a semicolon-terminated uid list for the command; two diagnoses give
                // 'uid1;uid2;'.
                string txt1 = string.Empty;
                foreach (VisitDiagnosis vdx in visitDiagnosisList)
                {
                    txt1 += ((VisitDiagnosisBase)vdx).VisitDiagnosisUid.ToString() + ";";
                }

                DbObjectContextCommand command = new DbObjectContextCommand("LoadCurrentOrdersForDiagnosis_DST");
                command.AddParameter("@listVisitDiagnosisUid", txt1);
                var txt2 = objectContext.ExecuteScalar(command) as string;
                var obj1 = "ArrayOfOrderServiceDetailDto";
                XDocument doc = XDocument.Parse("<" + obj1 + ">" + txt2 + "</" + obj1 + ">");
                var orderServices = this.DeserializeParams<OrderServiceDetailDto>(doc);

                orderServices.ForEach(x =>
                {
                    // Each order is copied field by field and enriched through the visit procedure
                    // and procedure note services; SetPatientInfo runs once per order for the same
                    // visit, and the note services get the user's DynamicProcedureNoteXml.
                    result.Add(new OrderServiceDetailDto()
                    {
                        Pk = x.Pk,
                        ProcedureUid = x.ProcedureUid,
                        Code = x.Code,
                        ShortDescription = x.ShortDescription,
                        Description = x.Description,
                        ABN = x.ABN,
                        Qty = x.Qty,
                        Notes = x.Notes,
                        Modifiers = x.Modifiers,
                        ModifierName1 = x.ModifierName1,
                        ProcedureModifier1Uid = x.ProcedureModifier1Uid,
                        ModifierName2 = x.ModifierName2,
                        ProcedureModifier2Uid = x.ProcedureModifier2Uid,
                        ModifierName3 = x.ModifierName3,
                        ProcedureModifier3Uid = x.ProcedureModifier3Uid,
                        ModifierName4 = x.ModifierName4,
                        ProcedureModifier4Uid = x.ProcedureModifier4Uid,
                        Negation = x.Negation,
                        NegationReasonUid = x.NegationReasonUid,
                        Lab = x.Lab,
                        LaboratoryUid = x.LaboratoryUid,
                        Include = x.Include,
                        AddToHistoryGroupUid = x.AddToHistoryGroupUid,
                        IsPerformed = x.IsPerformed,
                        IsEM = x.IsEM,
                        DisplayOrder = x.DisplayOrder,
                        IsDPNPresent = x.IsDPNPresent,
                        Demographics = SetPatientInfo(objectContext, ((VisitDiagnosisBase)visitDiagnosis).VisitUid),
                        VisitProcedureDXAssociation = _fndVisitProcedureService.GetVisitProcedureDXAssociation(objectContext, x),
                        UserDefinedTemplateList = _fndProcedureNoteService.GetUserDefinedTemplate(objectContext, x, userSettings.DynamicProcedureNoteXml),
                        DpnList = _fndVisitProcedureService.GetDPNs(objectContext, x, userSettings.DynamicProcedureNoteXml, user.UserUid, currentUserTokenType),
                        TypeOfVaccineId = _fndVisitProcedureService.GetTypeofVaccineId(objectContext, x.Pk),
                        DpnGroupUid = x.DpnGroupUid,
                        UserDefinedTemplateUid = x.UserDefinedTemplateUid,
                        AucCdsmStatus = x.AucCdsmStatus
                    });
                });

                return CommandResult.Success(result);
            }
        }

        /// <summary>
        /// Loads the patient's outstanding orders outside excludeVisitId and keeps only those whose
        /// IDC10 code lies in the configured range. The configuration check must come first, since
        /// it is what sets rangeSpecification.
        /// </summary>
        public CommandResult<List<OutstandingOrderDetailDto>> GetOutstandingOrders(Neo.Core.ObjectContext objectContext, Guid patientId, Guid excludeVisitId, Guid dstConfigId)
        {
            List<OutstandingOrderDetailDto> result = new List<OutstandingOrderDetailDto>();
            if (!IsDxTileConfiguration(objectContext, dstConfigId))
            {
                return CommandResult.Failure<List<OutstandingOrderDetailDto>>("cannot find dx tile configuration");
            }
            else
            {
                DbObjectContextCommand command = new DbObjectContextCommand("LoadOutstandingOrdersForFND");
                command.AddParameter("@patientUid", patientId);
                command.AddParameter("@excludeVisitUid", excludeVisitId);
                var txt1 = objectContext.ExecuteScalar(command) as string;
                var obj1 = "ArrayOfOutstandingOrderDetailDto";
                XDocument doc = XDocument.Parse("<" + obj1 + ">" + txt1 + "</" + obj1 + ">");
                var orders = this.DeserializeParams<OutstandingOrderDetailDto>(doc);

                orders.ForEach(x =>
                {
                    if (_diagnosisValidator.IsDiagnosisCodeInRange(rangeSpecification, x.IDC10))
                    {
                        result.Add(new OutstandingOrderDetailDto()
                        {
                            Pk = x.Pk,
                            ProcedureUid = x.ProcedureUid,
                            Code = x.Code,
                            Description = x.Description,
                            Notes = x.Notes,
                            VisitDate = x.VisitDate,
                            OrderDate = x.OrderDate,
                            DueDate = x.DueDate,
                            StartDate = x.StartDate,
                            StopDate = x.StopDate,
                            LabName = x.LabName,
                            ProviderName = x.ProviderName,
                            StatusName = x.StatusName,
                            UrgencyName = x.UrgencyName,
                            PrmAccessionNumber = x.PrmAccessionNumber,
                            LabAccessionNumber = x.LabAccessionNumber,
                            LabOrderCode = x.LabOrderCode,
                            IsPerformed = x.IsPerformed,
                            IDC10 = x.IDC10
                        });
                    }
                });

                return CommandResult.Success(result);
            }
        }

        /// <summary>
        /// Writes the text as NotesHTML on every collected visit diagnosis, then saves. The
        /// returned DTO carries only ShouldRunDrugScreening, not the saved text.
        /// </summary>
        public CommandResult<DstDxTextDto> UpdateAssessment(Neo.Core.ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user, Guid dstConfigId, DstDxTextDto dxTextDto)
        {
            bool shouldRunDrugScreening = false;
            string errorMessage = FindCreateVisitDiagnosis(objectContext, restrictedVisitUids, user, dstConfigId, dxTextDto, out shouldRunDrugScreening);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return CommandResult.Failure<DstDxTextDto>(errorMessage);
            }
            else
            {
                foreach (VisitDiagnosis vd in visitDiagnosisList)
                {
                    vd.NotesHTML = dxTextDto.Text;
                    // Notes is trimmed only when present; a null Notes is left as it is.
                    if (vd.Notes != null)
                    {
                        string value = vd.Notes;
                        value = value.Trim();
                        vd.Notes = value;
                    }
                }

                objectContext.SaveChanges(true, 30, null, null);
                return CommandResult.Success(new DstDxTextDto()
                {
                    ShouldRunDrugScreening = shouldRunDrugScreening
                });
            }
        }

        /// <summary>
        /// Same flow as UpdateAssessment, but writes DxPlanHTML and hands the visit to
        /// SaveDSTToVisitComment before the single SaveChanges call.
        /// </summary>
        public CommandResult<DstDxTextDto> UpdateDxPlan(Neo.Core.ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user, Guid dstConfigId, DstDxTextDto dxTextDto)
        {
            bool shouldRunDrugScreening = false;
            string errorMessage = FindCreateVisitDiagnosis(objectContext, restrictedVisitUids, user, dstConfigId, dxTextDto, out shouldRunDrugScreening);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return CommandResult.Failure<DstDxTextDto>(errorMessage);
            }
            else
            {
                foreach (VisitDiagnosis vd in visitDiagnosisList)
                {
                    ((VisitDiagnosisBase)vd).DxPlanHTML = dxTextDto.Text;
                }

                Visit visit = objectContext.GetObject<Visit>(dxTextDto.VisitId);
                _visitCommentService.SaveDSTToVisitComment(visit, dstConfigId);
                objectContext.SaveChanges(true, 30, null, null);
                return CommandResult.Success(new DstDxTextDto()
                {
                    ShouldRunDrugScreening = shouldRunDrugScreening
                });
            }
        }

        /// <summary>
        /// Stores the text as the current persistent note of each targeted history diagnosis: the
        /// synced entries under auto-sync, otherwise the one named by
        /// PatientProblemDiagnosisHistoryId.
        /// </summary>
        public CommandResult<DstDxTextDto> UpdateProblemStory(Neo.Core.ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user, Guid dstConfigId, DstDxTextDto dxTextDto)
        {
            bool shouldRunDrugScreening = false;
            string errorMessage = FindCreateVisitDiagnosis(objectContext, restrictedVisitUids, user, dstConfigId, dxTextDto, out shouldRunDrugScreening);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return CommandResult.Failure<DstDxTextDto>(errorMessage);
            }
            else
            {
                // Falls back to the explicit id when sync is off or found nothing; an unknown id
                // fails here, after FindCreateVisitDiagnosis has already run.
                if (!autoSyncDxs || patientProblemDiagnosisHistoryList.Count == 0)
                {
                    PatientProblemDiagnosisHistory ppdh = objectContext.GetObject<PatientProblemDiagnosisHistory>(dxTextDto.PatientProblemDiagnosisHistoryId);
                    if (ppdh == null)
                    {
                        return CommandResult.Failure<DstDxTextDto>("PatientProblemDiagnosisHistoryId is invalid");
                    }
                    else
                    {
                        patientProblemDiagnosisHistoryList.Add(ppdh);
                    }
                }

                // Notes are dated at the request's VisitDate when given, otherwise at the current
                // local time.
                DateTime dtNow = DateTime.Now;
                if (dxTextDto.VisitDate != null)
                {
                    dtNow = (DateTime)dxTextDto.VisitDate;
                }

                // The list has at least one entry here, from sync or the fallback above, so index
                // 0 exists; that entry's PatientUid is used for the note utility.
                PersistentNoteHistoryUtility notesUtility = new PersistentNoteHistoryUtility(patientProblemDiagnosisHistoryList[0].PatientUid, dtNow, objectContext);
                foreach (PatientProblemDiagnosisHistory ppdh in patientProblemDiagnosisHistoryList)
                {
                    PatientPersistentNoteHistory note = _persistentNoteService.CurrentPersistentNote(objectContext, ppdh.PatientUid, ppdh.GroupingUid, Guid.Empty, dtNow);
                    // A current note whose HTML differs is updated in place; otherwise a new
                    // diagnosis note in HTML format is added with the text.
                    if (note != null && note.NotesHTML != dxTextDto.Text)
                    {
                        note = notesUtility.UpdateNotesHTML(note, dxTextDto.Text);
                    }
                    else
                    {
                        note = notesUtility.AddPersistentNote(StringConverter.DiagnosisType, ppdh.GroupingUid, Guid.Empty, dxTextDto.Text, StringFormatType.HTML);
                    }
                }

                objectContext.SaveChanges(true, 30, null, null);
                return CommandResult.Success(new DstDxTextDto()
                {
                    ShouldRunDrugScreening = shouldRunDrugScreening
                });
            }
        }

        /// <summary>
        /// Puts the order's diagnosis on the visit, then adds the procedure through the visit
        /// procedure service and converts its result, keeping the drug screening flag and
        /// ImmunizationsChanged. No Pk is set, so a request without Dx fails as 'invalid Dx'.
        /// </summary>
        public CommandResult<DstDxTextDto> AddVisitProcedure(Neo.Core.ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user, CurrentUserSettingsDto currentUserSettings, Guid dstConfigId, DstAddVisitProcedureDxDto addVisitProcedureDx)
        {
            DstDxTextDto dxTextDto = new DstDxTextDto()
            {
                VisitId = addVisitProcedureDx.VisitId,
                Dx = addVisitProcedureDx.Dx
            };

            bool shouldRunDrugScreening = false;
            string errorMessage = FindCreateVisitDiagnosis(objectContext, restrictedVisitUids, user, dstConfigId, dxTextDto, out shouldRunDrugScreening);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return CommandResult.Failure<DstDxTextDto>(errorMessage);
            }
            else
            {
                return _fndVisitProcedureService.AddVisitProcedure(objectContext, restrictedVisitUids, user, currentUserSettings, addVisitProcedureDx.VisitId, addVisitProcedureDx.OrderServiceDetail, dstConfigId)
                    .Convert(procedure => new DstDxTextDto()
                {
                    ShouldRunDrugScreening = shouldRunDrugScreening,
                    ImmunizationsChanged = procedure.ImmunizationsChanged
                });
            }
        }

        /// <summary>
        /// Passes the request straight to the visit procedure service; no configuration or
        /// diagnosis step runs before the delete.
        /// </summary>
        public CommandResult<DeletedVisitProcedureResultDto> DeleteVisitProcedure(Neo.Core.ObjectContext objectContext, List<Guid> restrictedVisitUids, CurrentUserDto user, Guid dstConfigId, OrderServiceDetailDto orderServiceDetail)
        {
            return _fndVisitProcedureService.DeleteVisitProcedure(objectContext, restrictedVisitUids, user, orderServiceDetail);
        }

        public CommandResult<OrderServiceDetailDto> EditVisitProcedure(Neo.Core.ObjectContext objectContext, Guid dstConfigId, OrderServiceDetailDto orderServiceDetail)
        {
            return _fndVisitProcedureService.EditVisitProcedure(objectContext, orderServiceDetail);
        }

        /// <summary>
        /// Fills GoalObservationValue and PatientGoalHistoryUid on each of the caller's goal DTOs
        /// from the patient's goals, matching through LOINC groups, and returns the same list. An
        /// item with no matching goal gets the empty DTO's values.
        /// </summary>
        public IList<FndObservationGoalDto> PopulateFndObservationGoalDto(Neo.Core.ObjectContext objectContext, Guid patientUid, Guid? visitUid, IList<Guid> restrictedVisitUids, IList<FndObservationGoalDto> listObservationGoal)
        {
            // A null visit uid is passed on as Guid.Empty.
            IList<FndObservationGoalDto> observationGoals = GetPatientObservationGoals(objectContext, patientUid, visitUid ?? Guid.Empty, restrictedVisitUids);
            String listItemObservationUid = "";
            // Builds 'uid1;uid2;' from the requested items so the LOINC lookup returns the groups
            // those items belong to.
            listObservationGoal.ToList().ForEach(x =>
            {
                listItemObservationUid += x.ObservationItemUid.ToString() + ";";
            });

            PopulateObservationGroupList(objectContext, listItemObservationUid, Guid.Empty);

            // ToList copies the list, not the DTOs, so these assignments change the caller's
            // objects.
            listObservationGoal.ToList().ForEach(x =>
            {
                FndObservationGoalDto goal = GetObservationGoal(x.ObservationItemUid, observationGoals);
                x.GoalObservationValue = goal.GoalObservationValue;
                x.PatientGoalHistoryUid = goal.PatientGoalHistoryUid;
            });

            return listObservationGoal;
        }

        /// <summary>
        /// Puts the history diagnosis on the visit through FindCreateVisitDiagnosis, then saves the
        /// goal text for each uid that GetSyncPatientProblemDiagnoisisUids returns.
        /// </summary>
        public CommandResult<DstDxTextDto> UpdateDstGoalText(Neo.Core.ObjectContext oc, Guid patientUid, Guid dstConfigId, Guid problemDxHistoryUid, Guid visitUid, CurrentUserDto user, IList<Guid> restrictedVisitUids, FndGoalTextDto goalTextDto)
        {
            DstDxTextDto dstDxTextDto = GetDstDxTextDto(oc, problemDxHistoryUid);
            dstDxTextDto.PatientProblemDiagnosisHistoryId = problemDxHistoryUid;
            dstDxTextDto.VisitId = visitUid;

            bool shouldRunDrugScreening = false;
            string errorMessage = FindCreateVisitDiagnosis(oc, restrictedVisitUids.ToList(), user, dstConfigId, dstDxTextDto, out shouldRunDrugScreening);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                return CommandResult.Failure<DstDxTextDto>(errorMessage);
            }

            // Each uid is tried on its own: a failure is logged and its description appended, so
            // later uids are still processed. Two failures give 'Error saving Goal for
            // PatientProblemDx: A, B'. errorMessage is empty on entry, because a non-empty one
            // returned above.
            GetSyncPatientProblemDiagnoisisUids(problemDxHistoryUid).ToList().ToList().ForEach(ppdhUid =>
            {
                try
                {
                    _fndCarePlanService.UpdateFndDxGoalText(oc, patientUid, ppdhUid, visitUid, user.UserUid, restrictedVisitUids, goalTextDto);
                }
                catch (Exception ex)
                {
                    _logger.Error("Error Saving Goal for PatientProblemDx: " + ppdhUid.ToString(), ex);
                    PatientProblemDiagnosisHistory ppdh = oc.GetObject<PatientProblemDiagnosisHistory>(ppdhUid);
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = "Error saving Goal for PatientProblemDx: " + ppdh.FullDescription;
                    }
                    else
                    {
                        errorMessage += ", " + ppdh.FullDescription;
                    }
                }
            });

            if (!string.IsNullOrEmpty(errorMessage))
            {
                return CommandResult.Failure<DstDxTextDto>(errorMessage);
            }
            return CommandResult.Success(new DstDxTextDto()
            {
                ShouldRunDrugScreening = shouldRunDrugScreening
            });
        }
        /// <summary>
        /// Same flow as UpdateDstGoalText, saving intervention text through UpdateFndDxIntervention
        /// with its own error prefix.
        /// </summary>
        public CommandResult<DstDxTextDto> UpdateDstInterventionText(Neo.Core.ObjectContext oc, Guid patientUid, Guid dstConfigId, Guid problemDxHistoryUid, Guid visitUid, CurrentUserDto user, IList<Guid> restrictedVisitUids, FndInterventionTextDto interventionTextDto)
        {
            DstDxTextDto dstDxTextDto = GetDstDxTextDto(oc, problemDxHistoryUid);
            dstDxTextDto.PatientProblemDiagnosisHistoryId = problemDxHistoryUid;
            dstDxTextDto.VisitId = visitUid;

            bool shouldRunDrugScreening = false;
            string errorMessage = FindCreateVisitDiagnosis(oc, restrictedVisitUids.ToList(), user, dstConfigId, dstDxTextDto, out shouldRunDrugScreening);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                return CommandResult.Failure<DstDxTextDto>(errorMessage);
            }

            GetSyncPatientProblemDiagnoisisUids(problemDxHistoryUid).ToList().ForEach(ppdhUid =>
            {
                try
                {
                    _fndCarePlanService.UpdateFndDxIntervention(oc, patientUid, ppdhUid, visitUid, user.UserUid, restrictedVisitUids, interventionTextDto);
                }
                catch (Exception ex)
                {
                    _logger.Error("Error Saving Intervention for PatientProblemDx: " + ppdhUid.ToString(), ex);
                    PatientProblemDiagnosisHistory ppdh = oc.GetObject<PatientProblemDiagnosisHistory>(ppdhUid);
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = "Error saving Intervention for PatientProblemDx: " + ppdh.FullDescription;
                    }
                    else
                    {
                        errorMessage += ", " + ppdh.FullDescription;
                    }
                }
            });

            if (!string.IsNullOrEmpty(errorMessage))
            {
                return CommandResult.Failure<DstDxTextDto>(errorMessage);
            }
            return CommandResult.Success(new DstDxTextDto()
            {
                ShouldRunDrugScreening = shouldRunDrugScreening
            });
        }

        /// <summary>
        /// Same flow again for goal review text through UpdateFndDxGoalReview; failures are
        /// collected per uid as in UpdateDstGoalText.
        /// </summary>
        public CommandResult<DstDxTextDto> UpdateDstGoalReviewText(Neo.Core.ObjectContext oc, Guid patientUid, Guid dstConfigId, Guid problemDxHistoryUid, Guid visitUid, CurrentUserDto user, IList<Guid> restrictedVisitUids, FndGoalReviewTextDto goalReviewTextDto)
        {
            DstDxTextDto dstDxTextDto = GetDstDxTextDto(oc, problemDxHistoryUid);
            dstDxTextDto.PatientProblemDiagnosisHistoryId = problemDxHistoryUid;
            dstDxTextDto.VisitId = visitUid;

            bool shouldRunDrugScreening = false;
            string errorMessage = FindCreateVisitDiagnosis(oc, restrictedVisitUids.ToList(), user, dstConfigId, dstDxTextDto, out shouldRunDrugScreening);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                return CommandResult.Failure<DstDxTextDto>(errorMessage);
            }

            GetSyncPatientProblemDiagnoisisUids(problemDxHistoryUid).ToList().ForEach(ppdhUid =>
            {
                try
                {
                    _fndCarePlanService.UpdateFndDxGoalReview(oc, patientUid, ppdhUid, visitUid, user.UserUid, restrictedVisitUids, goalReviewTextDto);
                }
                catch (Exception ex)
                {
                    _logger.Error("Error Saving Goal Review for PatientProblemDx: " + ppdhUid.ToString(), ex);
                    PatientProblemDiagnosisHistory ppdh = oc.GetObject<PatientProblemDiagnosisHistory>(ppdhUid);
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = "Error saving Goal Review for PatientProblemDx: " + ppdh.FullDescription;
                    }
                    else
                    {
                        errorMessage += ", " + ppdh.FullDescription;
                    }
                }
            });

            if (!string.IsNullOrEmpty(errorMessage))
            {
                return CommandResult.Failure<DstDxTextDto>(errorMessage);
            }
            return CommandResult.Success(new DstDxTextDto()
            {
                ShouldRunDrugScreening = shouldRunDrugScreening
            });
        }

        #endregion

        /// <summary>
        /// Orders observations with a non-empty Result Value1 ahead of those without, then by name
        /// ignoring case.
        /// </summary>
        private class SortObservationResultsComparer : IComparer<DstObservationDto>
        {
            /// <summary>
            /// The 'AA' or 'ZZ' prefix makes the first character decide the group, so 'AAWeight'
            /// sorts before 'ZZHeight' even though H precedes W.
            /// </summary>
            private string BuildTag(DstObservationDto o)
            {
                string tag = "ZZ";
                if (!string.IsNullOrEmpty(o.Result.Value1))
                {
                    tag = "AA";
                }

                tag += o.ObservationName;
                return tag;
            }

            public int Compare(DstObservationDto x, DstObservationDto y)
            {
                // The comparison ignores case, so 'AApulse' and 'AAPulse' compare as equal.
                return string.Compare(BuildTag(x), BuildTag(y), true);
            }
        }
    }
}
