/*
 * An integration test seeds a Chiron partner, the visit deposit macro, two telemedicine
 * appointments and a due job schedule, runs the scheduler once and checks the deposit, credits and
 * partner transaction it leaves. TelemedicineVisit builds each appointment with its patient,
 * visit, superbill and balance aggregate, and Procedure adds the charged procedures. Every row
 * shares one ObjectContext, so the single SaveChanges stores them all before the scheduler reads
 * the schedule through the runtime connection. Payments are registered with the hub only after
 * that save, and assertions use a fresh context so they read stored rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using cyviRix.FrameworkBO.Joblist.Helpers;
using cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron;
using cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Telehealth
{
    [Collection("Start")]
    public class ChironPaymentJobTests
    {
        // The nightly job, run by the start's scheduler from a due schedule, asks Chiron (through the integration hub, with
        // the partner's stored credentials) for each of the day's telemedicine appointments' payments: the 15.00 paid for
        // the first appointment becomes a deposit spread over its superbill's procedures in display order (10.00, then
        // 5.00 of 8.00); the cancelled appointment is not asked about. The partner is not in test mode, so each call asks
        // Chiron's production environment.
        [Fact]
        public void ChironPaymentJobPostsTheDaysPaymentsOntoTheVisitsCharges()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                // The same client id and secret are serialized into the partner below, so the
                // job's calls present the pair the hub has on file.
                hub.ChironClients["dralano-client"] = "s3cret";
                var context = new ObjectContext();
                ListIntegrationPartner partner = new ListIntegrationPartnerFactory(context).CreateObject(SystemGuid.ListIntegrationPartnerChironUid);
                var credentials = new StringWriter();
                new XmlSerializer(typeof(ChironCredentials)).Serialize(credentials, new ChironCredentials { NorsaviaUrl = hub.Url, ClientId = "dralano-client", ClientSecret = "s3cret" });
                // The credentials are kept as serialized XML on the partner, and NorsaviaUrl
                // points the job's Chiron calls at the hub.
                partner.AdditionalOutboundXML = credentials.ToString();
                new ListDepositMacroFactory(context).CreateObject(SystemGuid.ListDepositMacro_Visit);
                Appointment paid = TelemedicineVisit(context, "P-1", out SuperbillProcedure first, out SuperbillProcedure second);
                Appointment cancelled = TelemedicineVisit(context, "P-2", out _, out _);
                // Cancelling this appointment is what keeps it out of the hub's requests, as
                // checked at the end, even though the hub holds a payment for it.
                cancelled.AppointmentStatusUid = SystemGuid.CancelledAppointmentStatusUid;
                JobSchedule schedule = new JobScheduleFactory(context).CreateObject();
                schedule.Name = "Chiron payments";
                // This is an assembly-qualified name: the type's full name, then the assembly
                // FrameworkBO.
                schedule.ActionAQN = typeof(ChironInboundPaymentJob).FullName + ", FrameworkBO";
                schedule.MethodParams = "";
                // A next run one minute in the past makes the schedule due at once; 1440 matches
                // the minutes in a day.
                schedule.NextRunDate = DateTime.Now.AddMinutes(-1);
                schedule.RepeatInterval = 1440;
                context.SaveChanges();
                // The amount goes in as "1500" and is expected back as a 15.00 deposit.
                hub.AddChironPayment(paid.AppointmentUid.ToString(), "1500");
                hub.AddChironPayment(cancelled.AppointmentUid.ToString(), "900");

                // Exactly one job is expected to run, since this is the only schedule created.
                Assert.Equal(1, JobScheduler.RunDueJobs(server.RuntimeContext.DBConnection));

                var after = new ObjectContext();
                JobHistory run = new JobHistoryFactory(after).Find("JobScheduleUid = {0}", schedule.JobScheduleUid).Single();
                // JobInfo is the failure message, so a failed run shows the job's own report.
                Assert.True((int)JobScheduler.JobStatus.Completed == run.Status, run.JobInfo);
                Deposit deposit = new DepositFactory(after).FindAllObjects().Single();
                Assert.Equal(15m, deposit.Amount);
                // The reference is built from the patient's ExternalID, P-1.
                Assert.Equal("Chiron P-1", deposit.ReferenceNumber);
                // The 15.00 is applied in display order: the first procedure's 10.00 balance is
                // cleared, leaving 5.00.
                Assert.Equal(10m, new AR_LedgerDetailFactory(after).Find("SuperbillProcedureUid = {0} and IsCredit = {1}", first.SuperbillProcedureUid, true).Single().Amount);
                // The remaining 5.00 goes to the second procedure, part of its 8.00 balance.
                Assert.Equal(5m, new AR_LedgerDetailFactory(after).Find("SuperbillProcedureUid = {0} and IsCredit = {1}", second.SuperbillProcedureUid, true).Single().Amount);
                Assert.Equal(15m, new PatientPartnerTransactionFactory(after).FindAllObjects().Single().Amount);
                Assert.DoesNotContain(hub.Requests, r => r.Resource.Contains(cancelled.AppointmentUid.ToString()));
                Assert.All(hub.Requests, r => Assert.Equal(ChironConstants.NORSAVIA_PRODUCTION, r.Environment));
            }
        }

        private static Appointment TelemedicineVisit(ObjectContext context, string externalId, out SuperbillProcedure first, out SuperbillProcedure second)
        {
            Patient patient = new PatientFactory(context).CreateObject();
            patient.ExternalID = externalId;
            Appointment appointment = new AppointmentFactory(context).CreateObject();
            // Starting two hours ago places the appointment among the day's appointments the job
            // asks about.
            appointment.StartDateTime = DateTime.Now.AddHours(-2);
            appointment.AppointmentTypeUid = SystemGuid.ListAppointmentType_Telemedicine;
            appointment.PatientUid = patient.PatientUid;
            appointment.ProviderUid = Guid.NewGuid();
            Visit visit = new VisitFactory(context).CreateObject();
            visit.AppointmentUid = appointment.AppointmentUid;
            visit.PatientUid = patient.PatientUid;
            Superbill superbill = new SuperbillFactory(context).CreateObject();
            superbill.VisitUid = visit.VisitUid;
            superbill.PatientUid = patient.PatientUid;
            AR_ViewSuperbillAggregate balance = new AR_ViewSuperbillAggregateFactory(context).CreateObject();
            balance.SuperbillUid = superbill.SuperbillUid;
            // The 18 equals the two procedures' balances, 10 plus 8.
            balance.UnAssignedLiabilityBalance = 18m;
            first = Procedure(context, superbill, 1, 10m);
            second = Procedure(context, superbill, 2, 8m);
            return appointment;
        }

        private static SuperbillProcedure Procedure(ObjectContext context, Superbill superbill, int order, decimal balance)
        {
            SuperbillProcedure procedure = new SuperbillProcedureFactory(context).CreateObject();
            procedure.SuperbillUid = superbill.SuperbillUid;
            procedure.DisplayOrder = order;
            procedure.PatientBalance = balance;
            // Each procedure gets a charge equal to its patient balance, so the credit has a
            // charge to apply against.
            AR_LedgerDetail charge = new AR_LedgerDetailFactory(context).CreateObject();
            charge.SuperbillProcedureUid = procedure.SuperbillProcedureUid;
            charge.Amount = balance;
            return procedure;
        }
    }
}
