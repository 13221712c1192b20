/*
 * Checks that the FND care-plan service's observation goals for a visit show the goal history as
 * it stood on the visit date. Two GoalHistoryUtility instances on the same context record a
 * January state and a March change, and each is saved in turn. The service is then asked for the
 * patient and visit through a fresh context.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan;
using FrameworkBO.Host;
using FrameworkBO.Server.FND.DST;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    /// <summary>
    /// The visit note's care-plan tile: the observation goals of the patient's care plan, through the server's FND
    /// care-plan service from the start's container, as they stood on the visit's date.
    /// </summary>
    [Collection("Start")]
    public class FndCarePlanGoalTileTests
    {
        [Fact]
        public void FndObservationGoalsAreThePlansObservationGoalsAsOfTheVisitDate()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                Guid patientUid = Guid.NewGuid(), weightItem = Guid.NewGuid();
                var plan = new PatientCP_CarePlanFactory(context).CreateObject();
                plan.PatientUid = patientUid;
                plan.CreatedDate = new DateTime(2026, 1, 2);
                var visit = new VisitFactory(context).CreateObject();
                visit.PatientUid = patientUid;
                // The visit on 10 January falls after the plan's creation and the January record,
                // and before the March change.
                visit.VisitDate = new DateTime(2026, 1, 10);
                var january = new GoalHistoryUtility(plan.PatientCP_CarePlanUid, "PatientCP_CarePlanUid", new NeoDate(2026, 1, 10), context);
                var weightGoal = january.AddGoal("Weight under 90 kg", Guid.Empty);
                january.UpdateObservationItemUid(weightGoal, weightItem);
                january.UpdateGoalValue(weightGoal, "90");
                // This goal gets no observation item, so it is expected to be left out of the
                // result.
                january.AddGoal("Walk daily", Guid.Empty);
                context.SaveChanges();
                var march = new GoalHistoryUtility(plan.PatientCP_CarePlanUid, "PatientCP_CarePlanUid", new NeoDate(2026, 3, 2), context);
                // Changes the weight goal's value to 85 as of 2 March. The expected value stays 90
                // because the visit is dated before that change.
                march.UpdateGoalValue(weightGoal, "85");
                context.SaveChanges();

                var goals = scope.GetService<ServerFndCarePlanService>().GetFndObservationGoals(new ObjectContext(), patientUid, visit.VisitUid, null);

                var goal = Assert.Single(goals);
                Assert.Equal(weightItem, goal.ObservationItemUid);
                // The returned goal keeps the id of the history row that the January AddGoal
                // created.
                Assert.Equal(weightGoal.PatientCP_GoalHistoryUid, goal.PatientGoalHistoryUid);
                Assert.Equal("90", goal.GoalObservationValue.GoalValue);
            }
        }
    }
}
