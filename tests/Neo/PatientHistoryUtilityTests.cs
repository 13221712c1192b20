/*
 * Exercises the versioned history utilities for problems and care-plan goals, where each row
 * belongs to a grouping and carries the date it was made. A change made on a later date than a
 * row's own date adds a new row to the group and leaves the earlier row as it was. A change made
 * on the row's own date edits that row in place. Reads take a date and return the row that was
 * current on that date.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using cyviRix.Prm.BusinessObject.NonEntityObjects.ProblemDiagnosis;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Neo
{
    [Collection("Start")]
    public class PatientHistoryUtilityTests
    {
        static readonly NeoDate FirstVisitDate = new NeoDate(2026, 1, 10);
        static readonly NeoDate SecondVisitDate = new NeoDate(2026, 3, 2);

        /// <summary>
        /// Adds an I10 problem on the first visit date and saves it, so later utilities see it as
        /// stored history.
        /// </summary>
        static PatientProblemDiagnosisHistory AddHypertension(ObjectContext context, Guid patientUid)
        {
            var problem = new ProblemDiagnosisUtility(patientUid, Guid.NewGuid(), FirstVisitDate, context, null).AddProblemDiagnosis(null, "I10", "Hypertension");
            context.SaveChanges();
            return problem;
        }

        [Fact]
        public void AProblemResolvedOnALaterVisitShowsActiveBeforeThatDateAndResolvedAfter()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                var context = new ObjectContext();
                Guid patientUid = Guid.NewGuid();
                PatientProblemDiagnosisHistory problem = AddHypertension(context, patientUid);

                var secondVisit = new ProblemDiagnosisUtility(patientUid, Guid.NewGuid(), SecondVisitDate, context, null);
                // The row was made on the first visit, so the second visit may not edit it and has
                // to version it instead.
                Assert.False(secondVisit.CanModifyHistory(problem));
                PatientProblemDiagnosisHistory resolved = secondVisit.UpdateProblemStatus(problem, SystemGuid.ProblemDiagnosisStatusResolved);
                context.SaveChanges();

                var reader = new ProblemDiagnosisUtility(patientUid, context.CreateSiblingContext(), null);
                Assert.NotEqual(problem.PatientProblemDiagnosisHistoryUid, resolved.PatientProblemDiagnosisHistoryUid);
                // The group now holds two rows, the original and the resolved one.
                Assert.Equal(2, reader.GetGroupHistoryList(problem.GroupingUid, NeoDate.Null).Count);
                // A day before the second visit the original active row is current; from the
                // second visit onward the resolved row is.
                var before = reader.GetCurrentListWithFilter(new PatientMedicalHxFilterCriteria(), SecondVisitDate.AddDays(-1)).Single();
                var after = reader.GetCurrentListWithFilter(new PatientMedicalHxFilterCriteria(), SecondVisitDate).Single();
                Assert.Equal(SystemGuid.ProblemDiagnosisStatusActive, before.ProblemStatusUid);
                Assert.Equal(SystemGuid.ProblemDiagnosisStatusResolved, after.ProblemStatusUid);
                Assert.Equal(1, reader.HistoryCount(after, FirstVisitDate));
            }
        }

        [Fact]
        public void OnlyTheVisitsOwnLatestRowIsChangedInPlaceOrRolledBack()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                var context = new ObjectContext();
                Guid patientUid = Guid.NewGuid();
                PatientProblemDiagnosisHistory problem = AddHypertension(context, patientUid);
                var secondVisit = new ProblemDiagnosisUtility(patientUid, Guid.NewGuid(), SecondVisitDate, context, null);

                PatientProblemDiagnosisHistory noted = secondVisit.UpdateNotes(problem, "controlled");
                // UpdateNotes made a new row dated to the second visit, and that visit may then
                // change it in place, so UpdateDSMAxis returns the same row.
                Assert.True(secondVisit.CanModifyHistory(noted));
                Assert.Same(noted, secondVisit.UpdateDSMAxis(noted, "III"));
                Assert.Same(noted, secondVisit.GetIsCurrentHistoryRowByGroup(problem));

                // Rolling back deletes the visit's newest row and returns the one before it, which
                // becomes current again without the notes.
                Assert.Same(problem, secondVisit.DeleteRollbackMostRecentHistoryItem(noted));
                context.SaveChanges();
                var current = new ProblemDiagnosisUtility(patientUid, context.CreateSiblingContext(), null).GetCurrentListWithFilter(null, SecondVisitDate).Single();
                Assert.Equal(problem.PatientProblemDiagnosisHistoryUid, current.PatientProblemDiagnosisHistoryUid);
                Assert.True(current.IsCurrentHistoryRow);
                Assert.Null(current.Notes);
            }
        }

        [Fact]
        public void AGoalChangedOnALaterDateKeepsItsEarlierVersionAndAnUnchangedValueAddsNone()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                var context = new ObjectContext();
                Guid carePlanUid = Guid.NewGuid();
                PatientCP_GoalHistory goal = new GoalHistoryUtility(carePlanUid, "PatientCP_CarePlanUid", FirstVisitDate, context).AddGoal("Walk daily", Guid.Empty);
                context.SaveChanges();

                var later = new GoalHistoryUtility(carePlanUid, "PatientCP_CarePlanUid", SecondVisitDate, context);
                Assert.False(later.CanModifyHistory(goal));
                // Setting the name the goal already has returns the same row and adds no new
                // version.
                Assert.Same(goal, later.UpdateName(goal, "Walk daily"));
                PatientCP_GoalHistory renamed = later.UpdateName(goal, "Walk 30 minutes daily");
                context.SaveChanges();

                var group = later.GetGroupHistoryList(goal.GroupingUid, SecondVisitDate);
                Assert.Equal(2, group.Count);
                Assert.Same(renamed, later.GetCurrentFromList(group, SecondVisitDate));
                // A date before the rename picks the earlier version from the group list.
                Assert.Same(goal, later.GetCurrentFromList(group, SecondVisitDate.AddDays(-1)));
            }
        }
    }
}
