/*
 * Runs the server IActiveProblemService, resolved from the composition root after Initialize,
 * against visits and problem rows first saved through NewVisit and the factories. Deleting a
 * problem first recorded at an earlier visit needs a reason with text. The delete adds a deletion
 * row to the same grouping instead of removing the original. AddDxs is expected to put new
 * diagnoses ahead of existing ones, skip a code already on the visit, and refuse a patient who is
 * not the visit's.
 */
using System;
using System.IO;
using System.Linq;
using AppService.Core.Models.FND.ActiveProblem;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;
using IServerActiveProblemService = FrameworkBO.Server.Interfaces.FND.IActiveProblemService;

namespace FrameworkBO.Tests.Charting
{
    /// <summary>
    /// The problem list and a visit's diagnoses, run by the server's active problem service from the start's
    /// composition root on visits made in the store.
    /// </summary>
    [Collection("Start")]
    public class FndProblemTests
    {
        [Fact]
        public void AProblemRecordedAtAnEarlierVisitIsDeletedOnlyWithAReason()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                var earlier = NewVisit(context);
                var visit = NewVisit(context);
                // The second visit takes the first visit's patient, so both visits belong to one
                // patient, while the problem stays tied to the earlier visit.
                visit.PatientUid = earlier.PatientUid;
                var problem = new PatientProblemDiagnosisHistoryFactory(context).CreateObject();
                problem.PatientUid = earlier.PatientUid;
                problem.VisitUid = earlier.VisitUid;
                problem.GroupingUid = Guid.NewGuid();
                problem.IsPatientProblem = true;
                problem.Code10 = "I10";
                context.SaveChanges();

                var service = scope.GetService<IServerActiveProblemService>();
                var user = new CurrentUserDto { UserUid = Guid.NewGuid() };
                // A reason made only of empty paragraph markup is refused with the shown message,
                // so markup without text counts as empty.
                var refused = service.DeleteActiveProblem(user, new ObjectContext(), visit.PatientUid, visit.VisitUid,
                    new ActiveProblemDeleteItemDto { Pk = problem.PatientProblemDiagnosisHistoryUid, ReasonForDelete = "<p></p>" });
                Assert.False(refused.IsSuccess);
                Assert.Equal("Reason For Delete cannot be empty; it is required.", refused.GetFirstError());

                var deleted = service.DeleteActiveProblem(user, new ObjectContext(), visit.PatientUid, visit.VisitUid,
                    new ActiveProblemDeleteItemDto { Pk = problem.PatientProblemDiagnosisHistoryUid, ReasonForDelete = "<p>Entered in error</p>" });

                Assert.True(deleted.IsSuccess, deleted.GetFirstError());
                // The original row is kept: the grouping now holds two rows, and the deletion row
                // is the one whose uid differs from the original's.
                var rows = new PatientProblemDiagnosisHistoryFactory(new ObjectContext()).Find("GroupingUid = {0}", problem.GroupingUid).ToList();
                Assert.Equal(2, rows.Count);
                var deletion = rows.Single(r => r.PatientProblemDiagnosisHistoryUid != problem.PatientProblemDiagnosisHistoryUid);
                Assert.True(deletion.IsDelete);
                // The deletion row is recorded against the visit the delete was made from, not the
                // earlier visit. Contains lets the notes hold more than the reason text.
                Assert.Equal(visit.VisitUid, deletion.VisitUid);
                Assert.Contains("Entered in error", deletion.Notes);
            }
        }

        [Fact]
        public void DiagnosesAddedToAVisitGoOnTopOnceEach()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                var visit = NewVisit(context);
                // An existing I10 diagnosis at DisplayOrder 1 sets up both the ordering check and
                // the duplicate check.
                var existing = context.CreateObject<VisitDiagnosis>();
                existing.VisitUid = visit.VisitUid;
                existing.Code10 = "I10";
                existing.DisplayOrder = 1;
                context.SaveChanges();

                var service = scope.GetService<IServerActiveProblemService>();
                // Result blocks on the returned task. The second code is the lower-case i10, yet
                // only two rows are expected afterwards, so it is matched to the existing I10
                // without regard to case.
                var result = service.AddDxs(new CurrentUserDto { UserUid = Guid.NewGuid() }, new ObjectContext(), visit.PatientUid, visit.VisitUid,
                    new[] { new DxDto { Code10 = "E11.9", CodeDescription = "Type 2 diabetes", SnomedCTConceptIdNull = 44054006 }, new DxDto { Code10 = "i10" } }).Result;

                Assert.True(result.IsSuccess, result.GetFirstError());
                var diagnoses = new VisitDiagnosisFactory(new ObjectContext()).Find("VisitUid = {0}", visit.VisitUid).OrderBy(d => d.DisplayOrder).ToList();
                // Traced: E11.9 sorts before I10 by DisplayOrder, so added codes go above the
                // existing one.
                Assert.Equal(new[] { "E11.9", "I10" }, diagnoses.Select(d => d.Code10));
                Assert.Equal(44054006, diagnoses[0].SnomedCTConceptIdNull);
                // A random patient uid that is not the visit's patient is expected to produce this
                // error.
                Assert.Equal("Patient is not associated to visit.", service.AddDxs(new CurrentUserDto(), new ObjectContext(), Guid.NewGuid(), visit.VisitUid,
                    new[] { new DxDto { Code10 = "J45" } }).Result.GetFirstError());
            }
        }

        /// <summary>
        /// Creates an unsaved visit dated today for a new random patient. Callers reset PatientUid
        /// when visits must share a patient, and they must save.
        /// </summary>
        private static Visit NewVisit(ObjectContext context)
        {
            var visit = new VisitFactory(context).CreateObject();
            visit.PatientUid = Guid.NewGuid();
            visit.VisitDate = new NeoDate(DateTime.Today);
            return visit;
        }
    }
}
