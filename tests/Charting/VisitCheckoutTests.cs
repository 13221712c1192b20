/*
 * Seeds a visit with a patient, a provider, one performed and one ordered procedure, and a
 * diagnosis. It then runs the checkout service from the initialized container: read the billing
 * panel, change the proposed superbill's status, send the panel back, and find the superbill it
 * makes. A second test seeds two lab orders on a visit and reads the orders panel. In both tests
 * the host starts first and the scope is initialized with its database connection. The seed data
 * is saved before the service reads it through fresh contexts.
 */
using System;
using System.IO;
using System.Linq;
using AppService.Core.Models.FND.VisitCheckout;
using AppService.Core.Models.Users.Settings;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    /// <summary>
    /// Visit checkout's billing panel: a visit without a superbill shows one to be made; checking out with the
    /// status chosen for it makes that superbill, with the performed service and the visit's diagnosis. The service
    /// is the one a scope of the start's container builds.
    /// </summary>
    [Collection("Start")]
    public class VisitCheckoutTests
    {
        [Fact]
        public void CheckoutMakesTheShownSuperbillWithTheChosenStatus()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                // The Preliminary status row must exist under its system uid, since the proposed
                // superbill is expected to carry that status.
                ListSuperbillStatus preliminary = new ListSuperbillStatusFactory(oc).CreateObject();
                preliminary.SuperbillStatusUid = SystemGuid.ListSuperbillStatus_Preliminary;
                preliminary.Name = "Preliminary";
                Person person = new PersonFactory(oc).CreateObject();
                Patient patient = new PatientFactory(oc).CreateObject();
                patient.PersonUid = person.PersonUid;
                Provider provider = new ProviderFactory(oc).CreateObject();
                // The provider gets a person of its own, apart from the patient's.
                provider.PersonUid = new PersonFactory(oc).CreateObject().PersonUid;
                Visit visit = new VisitFactory(oc).CreateObject();
                visit.PatientUid = patient.PatientUid;
                visit.ProviderUid = provider.ProviderUid;
                visit.VisitDate = new DateTime(2026, 6, 1);
                ListProcedure officeVisit = new ListProcedureFactory(oc).CreateObject();
                officeVisit.Code = "99213";
                VisitProcedure performed = new VisitProcedureFactory(oc).CreateObject();
                performed.VisitUid = visit.VisitUid;
                performed.ProcedureUid = officeVisit.ProcedureUid;
                performed.IsPerformed = true;
                // This procedure is not marked performed. The single superbill procedure checked
                // below shows it is left off.
                VisitProcedure ordered = new VisitProcedureFactory(oc).CreateObject();
                ordered.VisitUid = visit.VisitUid;
                ordered.ProcedureUid = new ListProcedureFactory(oc).CreateObject().ProcedureUid;
                ListDiagnosis hypertension = new ListDiagnosisFactory(oc).CreateObject();
                hypertension.Code = "I10";
                VisitDiagnosis visitDiagnosis = new VisitDiagnosisFactory(oc).CreateObject();
                visitDiagnosis.VisitUid = visit.VisitUid;
                visitDiagnosis.DiagnosisUid = hypertension.ListDiagnosisUid;
                oc.SaveChanges();

                var service = scope.GetService<IFndVisitCheckoutService>();
                var user = new CurrentUserDto { UserUid = Guid.NewGuid() };
                // Guid.Empty is passed as the last argument, and Result unwraps the returned
                // value.
                FndCheckoutBillingPanelDto panel = service.GetCheckoutBillingPanel(new ObjectContext(), user, visit.VisitUid, Guid.Empty).Result;
                FndCheckoutSuperbillDto shown = panel.Superbills.Single();
                // A SuperbillId of Guid.Empty marks a superbill that is only proposed and not yet
                // stored.
                Assert.Equal(Guid.Empty, shown.SuperbillId);
                Assert.Equal(SystemGuid.ListSuperbillStatus_Preliminary, shown.SuperbillStatusId);

                // The chosen status goes in through the shown DTO, and the whole panel is sent
                // back.
                shown.SuperbillStatusId = SystemGuid.ListSuperbillStatus_Ready_to_Review;
                Assert.True(service.UpdateCheckoutBillingPanel(new ObjectContext(), user, new CurrentUserSettingsDto(), visit.VisitUid, Guid.Empty, panel).IsSuccess);

                // Single requires exactly one superbill for the visit after the update.
                Superbill superbill = new SuperbillFactory(new ObjectContext()).Find("VisitUid = {0}", visit.VisitUid).Single();
                // The stored superbill keeps the ExternalID the panel showed before saving.
                Assert.Equal(shown.ExternalID, superbill.ExternalID);
                Assert.Equal(SystemGuid.ListSuperbillStatus_Ready_to_Review, superbill.SuperbillStatusUid);
                Assert.Equal(officeVisit.ProcedureUid, superbill.SuperbillProcedureSuperbill.Single().ProcedureUid);
                Assert.Equal(hypertension.ListDiagnosisUid, superbill.SuperbillDiagnosisSuperbill.Single().DiagnosisUid);
            }
        }

        // The orders panel lists the visit's orders newest first (sorted by "BusinessObject.OrderInfo.OrderDate"), so
        // its default technician is the newest order's.
        [Fact]
        public void OrdersPanelTakesItsTechnicianFromTheNewestOrder()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                Provider provider = new ProviderFactory(oc).CreateObject();
                Visit visit = new VisitFactory(oc).CreateObject();
                visit.ProviderUid = provider.ProviderUid;
                visit.VisitDate = new DateTime(2026, 6, 1);
                ListProcedure lipids = new ListProcedureFactory(oc).CreateObject();
                lipids.Code = "80061";
                lipids.GenerateObservationOrder = true;
                // Ann's order is made first and Bob's, a month newer, second. Bob coming out as
                // the technician shows the panel sorts newest first rather than keeping creation
                // order.
                foreach (var (date, technician) in new[] { ("2026-05-01", "Ann"), ("2026-06-01", "Bob") })
                {
                    VisitProcedure order = new VisitProcedureFactory(oc).CreateObject();
                    order.VisitUid = visit.VisitUid;
                    order.ProcedureUid = lipids.ProcedureUid;
                    // OrderInfo is set as raw XML through SetProperty, holding the order date and
                    // technician the panel reads.
                    order.SetProperty(nameof(VisitProcedure.OrderInfo), "<VisitProcedureOrderInfo><OrderDate>" + date + "T00:00:00</OrderDate><Technician>" + technician + "</Technician></VisitProcedureOrderInfo>");
                }
                oc.SaveChanges();

                var panel = scope.GetService<IFndVisitCheckoutService>().GetCheckoutOrdersPanel(new ObjectContext(), new CurrentUserDto { UserUid = Guid.NewGuid() }, visit.VisitUid).Result;

                // Both orders are listed, and the default technician comes from the first one in
                // the sorted list.
                Assert.Equal(2, panel.orders.Count);
                Assert.Equal("Bob", panel.LabTechnician);
            }
        }
    }
}
