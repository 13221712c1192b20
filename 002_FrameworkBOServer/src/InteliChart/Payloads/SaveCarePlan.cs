/*
 * Turns care plans reported as out of date into outbound save-care-plan payloads. CreatePayloads
 * fetches the out-of-date rows and passes them to the base MapAndAddPayloads. For each care plan,
 * MapAndAddPayload reads the care team and the flat problem/goal/intervention rows from two views.
 * It folds those rows into problems, then goals, then actions, and adds one PayloadContext to the
 * shared send-result details. CreateAndAddPayloadFailure records a locally rejected context
 * instead when a plan's payload could not be built.
 */
using SqlHelper = cyviRix.FrameworkBO.Util.InteliChart.SqlHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using Neo.Core;
using FrameworkBO.Server.InteliChart.Emar.Extensions;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Util;
using cyviRix.Framework.Extensions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    /// <summary>
    /// Payload builder for care plans; every payload it produces is keyed by the plan's
    /// PatientCP_CarePlanUid.
    /// </summary>
    public class SaveCarePlan : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        /// <summary>
        /// Supplies the VendorPracticeId stamped on each care plan payload.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SaveCarePlan(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IVendorPracticeIdService vendorPracticeIdService, IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            // viewObject must be a CarePlan_OutOfDate_DTO; any other type leaves carePlanDto null
            // and the property reads below throw.
            var carePlanDto = (viewObject as CarePlan_OutOfDate_DTO);

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = carePlanDto.PatientCP_CarePlanUid,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            // Ties the rejected context to the care plan record, so the failure is tracked against
            // the same identifier a successful payload would use.
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, nameof(PatientCP_CarePlan), carePlanDto.PatientCP_CarePlanUid);

            payloadContext.SetLocalRejected("Exception creating save DTO");
            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var carePlanDto = viewObject as CarePlan_OutOfDate_DTO;

            // The context is disposed once both view queries have run, so everything it loads must
            // be materialised inside this block.
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation(nameof(MapAndAddPayload))))
            {
                //Get Care Team
                var carePlanCareTeamMemberList = AddCareTeamMembers(objectContext, carePlanDto.PatientCP_CarePlanUid);

                //Get Care Problem list
                var careProblemlist = GetCareProblems(objectContext, carePlanDto.PatientCP_CarePlanUid);
                // Collapses the per-row results into one DTO per distinct problem grouping;
                // careProblemlist itself stays flat and is reused below.
                var carePlanCareProblems = BuildCareProblems(careProblemlist);

                //Create save care Plan dto
                var careDTO = new SaveCarePlanDto
                {
                    VendorCarePlanId = carePlanDto.PatientCP_CarePlanUid.ToString(),
                    VendorPersonId = carePlanDto.PersonUid.ToString(),
                    VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                    VendorEncounterId = carePlanDto.VisitUid.ToStringIfNotNullOrEmpty(),
                    VendorPrimaryCareProviderId = carePlanDto.ProviderUid.ToStringIfNotNullOrEmpty(),
                    VendorCarePlanModifyDateTime = carePlanDto.LastModifiedDate.StandardDateFormat(),
                    CareTeamMember = carePlanCareTeamMemberList,
                    Problems = carePlanCareProblems
                };


                // The diagnostic counts distinct problems (careDTO.Problems), not raw rows; three
                // rows spread over two problems give "2 Associated Problems".
                var payloadContext = new PayloadContext(icProcessorDto)
                {
                    MessageObjectId = carePlanDto.PatientCP_CarePlanUid,
                    DiagnosticMessage = CreateDiagnosticMessage(carePlanDto, careDTO.Problems.Count),
                    Payload = careDTO
                };
                payloadContext.AddTransactedIdentifier(payloadContext.MessageName, nameof(PatientCP_CarePlan), carePlanDto.PatientCP_CarePlanUid);
                srd.PayloadContexts.Add(payloadContext);

                // Runs once per raw row, not per distinct goal, so a goal that appears on several
                // rows produces several goal-reference contexts.
                foreach (var problem in careProblemlist)
                {
                    // These contexts are never added to srd; each is marked locally rejected,
                    // keyed by the row's GoalGroupingUid, and handed to UpdateReviewDate with the
                    // current UTC time.
                    var problemForGoalReferences = new PayloadContext(icProcessorDto);
                    problemForGoalReferences.SetLocalRejected("For CarePlan Goal Reference");
                    problemForGoalReferences.AddTransactedIdentifier(problem.GoalGroupingUid.ToString(), nameof(PatientCP_CarePlan), carePlanDto.PatientCP_CarePlanUid);

                    UpdateReviewDate(problemForGoalReferences, DateTime.UtcNow);
                }
            }
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            (List<CarePlan_OutOfDate_DTO> outOfDateList, InteliChartSendResultDetails srd) = GetOutOfDateList<CarePlan_OutOfDate_DTO>(icProcessorDto);
            // With nothing out of date, the details come back from GetOutOfDateList unchanged and
            // no payloads are built.
            if (outOfDateList == null || outOfDateList.Count == 0) { return srd; }

            // If any out-of-date items were found, call MapAndAddPayloads to create their payloads.
            MapAndAddPayloads(icProcessorDto, null, srd, outOfDateList);
            return srd;
        }

        #region Create Payload Methods

        private IList<SaveCarePlan_CareTeamMemberDto> AddCareTeamMembers(ObjectContext objectContext, Guid carePlanUid)
        {
            // The Guid is written into the batch as a string literal and assigned to @CarePlanUid,
            // which the WHERE clause then filters on.
            string cmd = $"DECLARE @CarePlanUid UniqueIdentifier = '{carePlanUid}' " +
                         "SELECT * FROM IcTransmitted_CarePlan_CareTeam_View " +
                         "WHERE PatientCP_CarePlanUid = @CarePlanUid";

            var careTeamMemberList = SqlHelper.SelectSingleResultSet<CarePlan_CareTeam_DTO>(cmd, objectContext.GetNames());

            // Exactly one member DTO is created per view row, so the list capacity is the row
            // count and duplicate rows are not merged.
            var expandoList = new List<SaveCarePlan_CareTeamMemberDto>(careTeamMemberList.Count);

            foreach (var item in careTeamMemberList)
            {
                // VendorUserId becomes null when the view has no user id; the address is rebuilt
                // by AddressCreator from the row's Address value.
                var dto = new SaveCarePlan_CareTeamMemberDto
                {
                    VendorUserId = item.VendorUserId?.ToString(),
                    LastName = item.LastName,
                    FirstName = item.FirstName,
                    BusinessAddress = AddressCreator.CreateAddress(item.Address),
                    Description = item.Description,
                    NPI = item.NPI,
                    LocationName = item.LocationName
                };
                expandoList.Add(dto);
            }
            return expandoList;
        }

        private IList<CarePlan_Problems_DTO> GetCareProblems(ObjectContext objectContext, Guid careplanUid)
        {
            string cmd = $"DECLARE @CarePlanUid UniqueIdentifier = '{careplanUid}'" +
                         "SELECT * FROM IcTransmitted_CarePlan_Problems_View " +
                         "WHERE CarePlanUid = @CarePlanUid";

            // Rows come back flat: one row per problem/goal/intervention combination, so a problem
            // or goal can repeat across many rows.
            var expandoList = SqlHelper.SelectSingleResultSet<CarePlan_Problems_DTO>(cmd, objectContext.GetNames());
            return expandoList;
        }

        /// <summary>
        /// Example: rows (P1,G1), (P1,G2), (P2,G1) give two problems. P1 refers to [G1,G2] and P2
        /// to [G1]. G1's data and interventions come only from row 1, the first G1 row, whose
        /// problem is P1. Row 3 only adds the reference from P2.
        /// </summary>
        private IList<SaveCarePlan_CareProblemDto> BuildCareProblems(IList<CarePlan_Problems_DTO> problemList)
        {
            var problems = new Dictionary<Guid, CarePlan_Problems_DTO>(problemList.Count);
            var goals = new Dictionary<Guid, CarePlan_Problems_DTO>(problemList.Count);
            var goalreferences = new Dictionary<Guid, IList<Guid>>();
            var goalInterventionRows = new Dictionary<Guid, List<CarePlan_Problems_DTO>>();

            foreach (var careplanItem in problemList)
            {
                // The first row seen for a problem supplies all of that problem's fields,
                // including the status set below.
                if (!problems.ContainsKey(careplanItem.ProblemDiagnosisGroupingUid))
                    problems.Add(careplanItem.ProblemDiagnosisGroupingUid, careplanItem);

                if (!goalreferences.ContainsKey(careplanItem.ProblemDiagnosisGroupingUid))
                    goalreferences.Add(careplanItem.ProblemDiagnosisGroupingUid, new List<Guid>());

                // A goal is added once per row, so a problem/goal pair repeated across several
                // intervention rows lists the same goal several times; CreateGoals removes the
                // resulting duplicates.
                goalreferences[careplanItem.ProblemDiagnosisGroupingUid].Add(careplanItem.GoalGroupingUid);

                // The first row for a goal supplies that goal's data, even if the goal appears
                // under several problems; its interventions come from that problem's rows.
                if (!goals.ContainsKey(careplanItem.GoalGroupingUid))
                    goals.Add(careplanItem.GoalGroupingUid, careplanItem);

                // The goal's first row always matches itself here, so every goal in goals gets an
                // entry in goalInterventionRows; CreateGoals depends on that for its lookups.
                if (goals[careplanItem.GoalGroupingUid].ProblemDiagnosisGroupingUid == careplanItem.ProblemDiagnosisGroupingUid)
                {
                    if (!goalInterventionRows.ContainsKey(careplanItem.GoalGroupingUid))
                        goalInterventionRows.Add(careplanItem.GoalGroupingUid, new List<CarePlan_Problems_DTO>());
                    goalInterventionRows[careplanItem.GoalGroupingUid].Add(careplanItem);
                }
            }

            var expandoList = new List<SaveCarePlan_CareProblemDto>(problems.Count);
            foreach (var problemKey in problems.Keys)
            {
                CarePlan_Problems_DTO careplan = problems[problemKey];

                // Status comes from the first row's GoalStatus cast to CarePlanStatus, and Title
                // joins concern and problem names, e.g. "Diabetes - Hyperglycemia".
                var dto = new SaveCarePlan_CareProblemDto
                {
                    CreatedDate = careplan.CreateDate.StandardDateFormat(),
                    VendorProblemId = careplan.ProblemDiagnosisGroupingUid.ToString(),
                    Category = "Problem",
                    Title = $"{careplan.ConcernName} - {careplan.ProblemDiagnosisName}",
                    Description = ProblemDescription(careplan),
                    Status = (CarePlanStatus)careplan.GoalStatus,
                    Goals = CreateGoals(goals, goalreferences[problemKey], goalInterventionRows)
                };
                expandoList.Add(dto);
            }
            return expandoList;
        }

        private string ProblemDescription(CarePlan_Problems_DTO cpp_DTO)
        {
            // Example: notes "N", concern "Diabetes" and concern notes "C" give "N", newline,
            // "Problem associated with health concern 'Diabetes'", newline, "C"; empty notes drop
            // the note and its newline.
            string problemDescription = (!string.IsNullOrEmpty(cpp_DTO.ProblemDiagnosisNotes) ? cpp_DTO.ProblemDiagnosisNotes + System.Environment.NewLine : string.Empty);
            string concernDescription = (!string.IsNullOrEmpty(cpp_DTO.ConcernNotes) ? System.Environment.NewLine + cpp_DTO.ConcernNotes : string.Empty);

            return problemDescription + "Problem associated with health concern '" + cpp_DTO.ConcernName + "'" + concernDescription;
        }

        private IList<SaveCarePlan_SaveGoalDto> CreateGoals(IDictionary<Guid, CarePlan_Problems_DTO> GoalList, IList<Guid> GoalsToUse, IDictionary<Guid, List<CarePlan_Problems_DTO>> goalInterventionRows)
        {
            var CareGoals = new List<SaveCarePlan_SaveGoalDto>(GoalsToUse.Count);
            foreach (var GoalUid in GoalsToUse)
            {
                var CareGoal = new SaveCarePlan_SaveGoalDto();
                // Both lookups succeed for any uid BuildCareProblems put in GoalsToUse, because
                // every such goal was also added to goals and goalInterventionRows.
                var GoalData = GoalList[GoalUid];
                var GoalSentence = GetGoalDescription(GoalData);
                // One action per intervention row recorded for this goal, flattened into a single
                // list.
                var GoalActions = goalInterventionRows[GoalUid].SelectMany(row => GetGoalActions(row)).ToList();

                CareGoal.TargetCompletionDate = GoalData.DateToAchieve.StandardDateFormat();
                CareGoal.Category = "Goal";
                CareGoal.Title = GoalData.GoalName;
                CareGoal.Status = (CarePlanStatus)GoalData.GoalStatus;
                CareGoal.Description = GoalSentence;
                CareGoal.Actions = GoalActions;

                CareGoals.Add(CareGoal);
            }

            // Matches on Category, Description, Status, TargetCompletionDate and Title only, not
            // Actions. The first occurrence is kept, so repeated references to one goal collapse,
            // as do distinct goals with identical fields.
            var dedupedList = new List<SaveCarePlan_SaveGoalDto>();
            foreach (var item in CareGoals)
            {
                var foundMatch = dedupedList.Find(x => x.Category == item.Category &&
                                                      x.Description == item.Description &&
                                                      x.Status == item.Status &&
                                                      x.TargetCompletionDate == item.TargetCompletionDate &&
                                                      x.Title == item.Title);
                if (foundMatch == null)
                {
                    dedupedList.Add(item);
                }
            }

            return dedupedList;
        }

        public string GetGoalDescription(CarePlan_Problems_DTO goal)
        {
            string goalName = goal.ObservationItemName;
            // Null when no operator is set; otherwise the enum name with underscores turned into
            // spaces.
            string comparison = !goal.GoalOperator.HasValue ? null : ((PatientCP_GoalHistoryBase.Operators)goal.GoalOperator.Value).ToString().Replace('_', ' ');
            string observationMeasurement = goal.ObservationItemMeasurment;
            // Formats with three decimals, so 7 becomes "7.000".
            string goalValue1 = goal.GoalValue1.HasValue ? string.Format("{0:0.000}", goal.GoalValue1) : null;
            // goalValue2 is empty when the operator is not "between", and null when it is
            // "between" but no second value exists; the sentence end treats both cases the same.
            string goalValue2 = comparison == null || !comparison.Equals(nameof(PatientCP_GoalHistoryBase.Operators.between))
                ? string.Empty
                : !goal.GoalValue2.HasValue || string.IsNullOrEmpty(goal.GoalValue2.ToString()) ? null : string.Format("{0:0.000}", goal.GoalValue2);

            //Goal Creation
            var sbGoalSentence = new StringBuilder();
            // A sentence is built only when the observation name, operator and first value are all
            // present; otherwise only the notes, or an empty string, are returned.
            if (!string.IsNullOrEmpty(goal.ObservationItemName) &&
                 !string.IsNullOrEmpty(comparison) &
                 !string.IsNullOrEmpty(goalValue1))
            {
                sbGoalSentence.Append("Goal: " + goalName + " " + comparison + " " + goalValue1);
                // Example: "between" with 4 and 6 and measurement "mg" gives "Goal: X between
                // 4.000 to 6.000 mg. "; without a second value it ends " mg. ".
                string goalSentenceEnd = !string.IsNullOrEmpty(goalValue2)
                    ? (!string.IsNullOrEmpty(observationMeasurement) ? " to " + goalValue2 + " " + observationMeasurement + ". " : " to " + goalValue2 + ". ")
                    : !string.IsNullOrEmpty(observationMeasurement) ? " " + observationMeasurement + ". " : ". ";

                sbGoalSentence.Append(goalSentenceEnd);
            }

            // Notes follow the sentence and end with a line break.
            if (!string.IsNullOrEmpty(goal.GoalNotes))
                sbGoalSentence.AppendLine(goal.GoalNotes);

            return sbGoalSentence.ToString();
        }

        /// <summary>
        /// Each row carries at most one intervention, so this builds exactly one action from the
        /// given row.
        /// </summary>
        private static IList<CareActionDto> GetGoalActions(CarePlan_Problems_DTO goal)
        {
            var interventionCompletionDate = goal.InterventionCompletedDate.StandardDateFormat();
            // The intervention status is cast straight to CarePlanStatus, so its stored values
            // must match that enum's.
            var carePlanStatus = (CarePlanStatus)goal.InterventionStatus;

            // Example: goal "Walk" with intervention "Daily walk" gives the description
            // "CareAction for CareGoal(Walk) - Daily walk"; RequestedByVendorUserId is null when
            // no modifier is recorded.
            var intervention = new CareActionDto
            {
                RequestedByVendorUserId = goal.InterventionModifiedBy?.ToString(),
                TargetCompletionDate = interventionCompletionDate,
                Category = "Intervention",
                Title = goal.InterventionDescription,
                Description = "CareAction for CareGoal(" + goal.GoalName + ") - " + goal.InterventionDescription,
                Status = carePlanStatus
            };

            var actionList = new List<CareActionDto>
            {
                intervention
            };
            return actionList;
        }
        #endregion

        private static string CreateDiagnosticMessage(CarePlan_OutOfDate_DTO carePlan, int problemCount)
        {
            // Produces the PatientDM prefix followed by text such as ",CarePlan(Plan A, 2
            // Associated Problems)".
            return $"{carePlan.PatientDM()}" + 
                   ",CarePlan(" + carePlan.CarePlanName +
                   $", {problemCount} Associated Problems)";
        }
    }
}
