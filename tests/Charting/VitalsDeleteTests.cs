/*
 * Two tests on the vitals service from the initialized container. The first deletes one
 * observation order from a completed visit and one from an open visit, then checks what is left.
 * The second changes the text of a saved observation value. In both, seed data is saved first and
 * every check reads through a new context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppService.Core.Models.FND.PatientVitals;
using AppService.Core.Models.Patients.Results;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    [Collection("Start")]
    public class VitalsDeleteTests
    {
        // Vitals taken in a completed visit are only flagged deleted (kept on record); vitals of a visit still open are
        // deleted outright.
        [Fact]
        public void VitalsOfACompletedVisitAreFlaggedAndThoseOfAnOpenVisitDeleted()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                // The user is saved only so its key can be passed as the deleting user.
                UserPRM nurse = new UserPRMFactory(oc).CreateObject();
                nurse.Login = "nurse";
                Visit visit = new VisitFactory(oc).CreateObject();
                visit.VisitDate = DateTime.Today.AddDays(-2);
                // The visit's completion decides that this order's row is kept when deleted.
                visit.IsCompleted = true;
                ObservationOrder inVisit = new ObservationOrderFactory(oc).CreateObject();
                inVisit.VisitUid = visit.VisitUid;
                // Each order is dated on its own visit's day.
                inVisit.CreatedDateTime = DateTime.Now.AddDays(-2);
                Visit open = new VisitFactory(oc).CreateObject();
                open.VisitDate = DateTime.Today.AddDays(-1);
                ObservationOrder loose = new ObservationOrderFactory(oc).CreateObject();
                loose.VisitUid = open.VisitUid;
                loose.CreatedDateTime = DateTime.Now.AddDays(-1);
                oc.SaveChanges();

                Guid nurseUid = nurse.GetPrimaryKeyValue<Guid>();
                var service = scope.GetService<IFndPatientVitalsService>();
                // Each deletion runs in its own context, and its Result is true when the service
                // reports success.
                Assert.True(service.DeletePatientVitals(new ObjectContext(),
                    new DeleteVitalsDto { ObservationOrderId = inVisit.ObservationOrderUid, UserId = nurseUid, VisitId = visit.VisitUid }).Result);
                Assert.True(service.DeletePatientVitals(new ObjectContext(),
                    new DeleteVitalsDto { ObservationOrderId = loose.ObservationOrderUid, UserId = nurseUid, VisitId = open.VisitUid }).Result);

                var check = new ObjectContext();
                // The completed visit's order can still be loaded and carries the delete flag.
                Assert.True(check.GetObject<ObservationOrder>(inVisit.ObservationOrderUid).IsDelete);
                // The open visit's order is gone, so GetObject returns null.
                Assert.Null(check.GetObject<ObservationOrder>(loose.ObservationOrderUid));
            }
        }

        // A text vital changed on an order already saved keeps its value and takes the new text.
        [Fact]
        public void AnUpdatedTextVitalKeepsItsValueWithTheNewText()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                Visit visit = new VisitFactory(oc).CreateObject();
                visit.VisitDate = DateTime.Today;
                ObservationOrder order = new ObservationOrderFactory(oc).CreateObject();
                order.VisitUid = visit.VisitUid;
                ObservationValue value = new ObservationValueFactory(oc).CreateObject();
                // The value is joined to its order by object reference and to the visit by uid.
                value.ObservationOrder = order;
                value.VisitUid = visit.VisitUid;
                value.ObservationItemUid = Guid.NewGuid();
                value.StringValue = "Right arm";
                oc.SaveChanges();

                var update = new ObjectContext();
                // The observation is matched by both the saved value's uid and its item uid, with
                // only StringValue changed.
                var result = scope.GetService<IFndPatientVitalsService>().UpdatePatientVitals(update, new UpdateVitalsDto
                {
                    ObservationOrderId = order.ObservationOrderUid,
                    VisitId = visit.VisitUid,
                    Observations = new List<ComprehensivePatientVitalsDto.VitalObservation>
                    {
                        new ComprehensivePatientVitalsDto.VitalObservation { ObservationValueId = value.ObservationValueUid, ObservationItemId = value.ObservationItemUid, StringValue = "Left arm" }
                    }
                });
                Assert.True(result.IsSuccess, result.GetFirstError());
                // The test saves the update context itself, after the call has succeeded.
                update.SaveChanges();

                // The null-conditional makes a missing value fail the assertion instead of
                // throwing.
                Assert.Equal("Left arm", new ObjectContext().GetObject<ObservationValue>(value.ObservationValueUid)?.StringValue);
            }
        }
    }
}
