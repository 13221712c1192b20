/*
 * Seeds one patient with two problem-history rows, one recorded on an earlier visit and one on
 * today's visit. It then calls ActiveProblemService.DeleteActiveProblem as from today's visit,
 * through a helper that returns only the first error. The three calls check, in order, a patient
 * mismatch, a missing reason for the earlier visit's row, and an accepted delete of today's row
 * without a reason. Afterwards only the earlier row remains for the patient, still not marked
 * deleted.
 */
using System;
using System.IO;
using System.Linq;
using AppService.Core.Models.FND.ActiveProblem;
using cyviRix.Framework.Context;
using AutoMapper;
using cyviRix.FrameworkBO.FND;
using cyviRix.FrameworkBO.Mappers;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    /// <summary>
    /// Deleting an active problem: the problem this visit recorded is rolled back out of the record; one another
    /// visit recorded stays in the record and needs a reason; a problem of another patient is refused.
    /// </summary>
    [Collection("Start")]
    public class ActiveProblemDeleteTests
    {
        [Fact]
        public void ThisVisitsProblemIsRolledBackAndAnEarlierVisitsNeedsAReason()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                Guid patient = Guid.NewGuid();
                var context = new ObjectContext();
                var earlier = new VisitFactory(context).CreateObject();
                earlier.VisitDate = new DateTime(2024, 1, 10);
                var today = new VisitFactory(context).CreateObject();
                today.VisitDate = new DateTime(2024, 6, 3);
                var problem = new PatientProblemDiagnosisHistoryFactory(context).CreateObject();
                problem.PatientUid = patient;
                problem.VisitUid = earlier.VisitUid;
                problem.GroupingUid = Guid.NewGuid();
                problem.Code10 = "J45.909";
                var ownProblem = new PatientProblemDiagnosisHistoryFactory(context).CreateObject();
                ownProblem.PatientUid = patient;
                ownProblem.VisitUid = today.VisitUid;
                ownProblem.GroupingUid = Guid.NewGuid();
                ownProblem.Code10 = "E11.9";
                context.SaveChanges();

                // Only the mapper is supplied. The other four dependencies are null, and these
                // delete paths run with them so.
                var service = new ActiveProblemService(new AutoTypeMapper<PatientProblemDiagnosisHistory, ActiveProblemItemDto>(Mapper.Instance), null, null, null, null);
                var user = new CurrentUserDto { UserUid = Guid.NewGuid(), Login = "jdoe" };
                // Each call gets its own ObjectContext, so one call's loaded or pending objects
                // cannot carry into the next.
                Func<Guid, Guid, string, string> delete = (patientUid, pk, reason) => service.DeleteActiveProblem(user, new ObjectContext(), patientUid, today.VisitUid,
                    new ActiveProblemDeleteItemDto { Pk = pk, ReasonForDelete = reason }).GetFirstError();

                // The patient Uid is a new random Guid, so the row's PatientUid does not match it
                // and the Pk is refused.
                Assert.Equal("active problem Pk is invalid", delete(Guid.NewGuid(), problem.PatientProblemDiagnosisHistoryUid, "Entered in error"));
                Assert.Equal("Reason For Delete cannot be empty; it is required.", delete(patient, problem.PatientProblemDiagnosisHistoryUid, ""));
                // The row recorded on today's visit needs no reason: a null first error means the
                // delete went through.
                Assert.Null(delete(patient, ownProblem.PatientProblemDiagnosisHistoryUid, ""));

                // Today's row is gone from the store, not just flagged. The earlier row is still
                // present with IsDelete false, because its delete was refused for lacking a
                // reason.
                var rows = new PatientProblemDiagnosisHistoryFactory(new ObjectContext()).Find("PatientUid = {0}", patient);
                Assert.Equal(new[] { problem.PatientProblemDiagnosisHistoryUid }, rows.Select(r => r.PatientProblemDiagnosisHistoryUid));
                Assert.False(rows[0].IsDelete);
            }
        }
    }
}
