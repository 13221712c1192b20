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

namespace FrameworkBO.Tests.Part10
{
    /// <summary>
    /// Part 10's problem list, run by the server's active problem service from the start's composition root on visits
    /// made in the store.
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
                var refused = service.DeleteActiveProblem(user, new ObjectContext(), visit.PatientUid, visit.VisitUid,
                    new ActiveProblemDeleteItemDto { Pk = problem.PatientProblemDiagnosisHistoryUid, ReasonForDelete = "<p></p>" });
                Assert.False(refused.IsSuccess);
                Assert.Equal("Reason For Delete cannot be empty; it is required.", refused.GetFirstError());

                var deleted = service.DeleteActiveProblem(user, new ObjectContext(), visit.PatientUid, visit.VisitUid,
                    new ActiveProblemDeleteItemDto { Pk = problem.PatientProblemDiagnosisHistoryUid, ReasonForDelete = "<p>Entered in error</p>" });

                Assert.True(deleted.IsSuccess, deleted.GetFirstError());
                var rows = new PatientProblemDiagnosisHistoryFactory(new ObjectContext()).Find("GroupingUid = {0}", problem.GroupingUid).ToList();
                Assert.Equal(2, rows.Count);
                var deletion = rows.Single(r => r.PatientProblemDiagnosisHistoryUid != problem.PatientProblemDiagnosisHistoryUid);
                Assert.True(deletion.IsDelete);
                Assert.Equal(visit.VisitUid, deletion.VisitUid);
                Assert.Contains("Entered in error", deletion.Notes);
            }
        }

        private static Visit NewVisit(ObjectContext context)
        {
            var visit = new VisitFactory(context).CreateObject();
            visit.PatientUid = Guid.NewGuid();
            visit.VisitDate = new NeoDate(DateTime.Today);
            return visit;
        }
    }
}
