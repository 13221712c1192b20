/*
 * Seeds one prescribed medication: a SIG with one detail, a visit link flagged as prescribed, and
 * a patient link pointing at both. It then discontinues the medication through the composition
 * root's service, acting as a current user whose cached access control grants the discontinue
 * permission. The service is asked first for the screen item and then to discontinue. The saved
 * SIG, detail and patient link are read back in fresh contexts, and a repeat discontinue on the
 * same medication must throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppService.Core.Models.FNC.Rx;
using AppService.Core.Security;
using AppService.Caching.InMemory;
using AppService.Core.Models.Security;
using AppService.Core.Models.Users;
using AppService.Core.Services.Users;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Users;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// Discontinuing a prescribed medication through the start's container's discontinue/cancel service: the item the
    /// screen shows, the discontinue itself on the medication's SIG, and the refusal of a second discontinue.
    /// </summary>
    [Collection("Start")]
    public class RxDiscontinueTests
    {
        [Fact]
        public void APrescribedMedicationIsDiscontinuedWithItsReasonAndCannotBeDiscontinuedAgain()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                var context = new ObjectContext();
                var reason = new ListMiscFactory(context).CreateObject(Guid.NewGuid());
                reason.Name = "Side effects";
                var visit = new VisitFactory(context).CreateObject(Guid.NewGuid());
                // Dating the visit ten days back keeps the start dates in the past, so a stop date
                // of yesterday still falls after the start.
                visit.VisitDate = DateTime.Today.AddDays(-10);
                var sig = new MedicationSIGFactory(context).CreateObject(Guid.NewGuid());
                sig.Name = "Lisinopril 10 MG Oral Tablet";
                var detail = new SIGDetailFactory(context).CreateObject(Guid.NewGuid());
                detail.MedicationSIGUid = sig.MedicationSIGUid;
                detail.ItemStartDate = visit.VisitDate;
                detail.Quantity = "30";
                detail.DirectionEPrescribe = "Take 1 tablet by mouth daily";
                var rvm = new RelVisitMedicationFactory(context).CreateObject(Guid.NewGuid());
                rvm.VisitUid = visit.VisitUid;
                rvm.MedicationSIGUid = sig.MedicationSIGUid;
                rvm.Prescribed = true;
                var rpm = new RelPatientMedicationFactory(context).CreateObject(Guid.NewGuid());
                rpm.MedicationSIGUid = sig.MedicationSIGUid;
                rpm.RelVisitMedicationUid = rvm.RelVisitMedicationUid;
                rpm.OverallStartDate = visit.VisitDate;
                context.SaveChanges();

                // The composition root is initialized on the started server's connection after the
                // seed data is saved, so its services read the same database.
                scope.Initialize(server.RuntimeContext.DBConnection);
                // The prescriber Uid is arbitrary. It only has to match the key of the cached
                // access-control entry below, which is looked up by that user id.
                Guid prescriber = Guid.NewGuid();
                ((AppServerCurrentUserContext)scope.GetService<ICurrentUserContext>()).CurrentUser = new CurrentUser { UserId = prescriber };
                // The user's access control as the security service keeps it (its load procedure is SQL Server's).
                scope.GetService<IDralanoCache>().Add("accessControl:" + prescriber, new List<SecurityAccessControlDto>
                {
                    new SecurityAccessControlDto { Id = Guid.NewGuid(), Permission = Permission.PrmDrugOrderDiscontinue, SecurityMaskNumber = 1 }
                });
                var service = scope.GetService<IRxDiscontinueCancelService>();
                var work = new ObjectContext();
                // The medication is loaded into the work context, which the service changes and
                // the test saves afterwards. The same instance is used again for the second
                // discontinue attempt.
                var medication = new RelPatientMedicationFactory(work).FindObject(rpm.RelPatientMedicationUid);
                var item = service.MapRelPatientMedication(medication, null);
                // Joining the item's errors into the message shows why discontinuing was refused
                // if this check fails.
                Assert.True(item.CanDiscontinulanleRiation, string.Join("; ", item.DiscontinulanleRiationErrors));
                // The screen item proposes the day before the current UTC date as its stop date.
                Assert.Equal(DateTime.UtcNow.Date.AddDays(-1), item.StopDate);

                DateTime stop = DateTime.Today.AddDays(-1);
                // Discontinuing writes the reason, the overall stop date, the detail's stop date
                // and the full-text SIG on the SIG, and the free-text note on the patient link.
                // All of these are checked after the work context is saved.
                service.DiscontinueRxMedication(work, medication, null, reason.MiscUid, "Dry cough", stop, new List<DrugReactionDto>(), null);
                work.SaveChanges();

                var saved = new MedicationSIGFactory(new ObjectContext()).FindObject(sig.MedicationSIGUid);
                Assert.Equal(reason.MiscUid, saved.DiscontinueReasonUid);
                Assert.Equal(stop, saved.OverallStopDate);
                Assert.Equal(stop, Assert.Single(saved.SIGDetailMedicationSIG).ItemStopDate);
                // The full-text SIG gets the reason's list name appended after "; D/C Reason: ",
                // not the free-text note, which goes only to the patient link.
                Assert.Equal("Lisinopril 10 MG Oral Tablet; D/C Reason: Side effects", saved.FullTextSIG);
                Assert.Equal("Dry cough", new RelPatientMedicationFactory(new ObjectContext()).FindObject(rpm.RelPatientMedicationUid).Notes);
                // The second call uses the same in-memory medication after the save. The service
                // refuses it with an exception whose message names the earlier discontinue.
                var again = Assert.ThrowsAny<Exception>(() => service.DiscontinueRxMedication(work, medication, null, reason.MiscUid, "Twice", stop, new List<DrugReactionDto>(), null));
                Assert.Contains("already been discontinued", again.Message);
            }
        }
    }
}
