/*
 * Runs clinical and scheduling services from the started server against rows saved through
 * ObjectContext. Most services are resolved from a fresh AppServerCompositionRoot scope on the
 * server's database connection. AssessmentService is instead built from the server container's
 * instances, and custom superbills come from a static generator. User state the services read from
 * the cache is planted first with CacheUser and Grant, under the keys those services use, and a
 * later scope then reads it. NewProvider and NewAppointment make the bare, unsaved rows each test
 * needs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using AppService.Caching.InMemory;
using AppService.Core.Models.FND.VisitAssessment;
using AppService.Core.Models.Security;
using AppService.Core.Models.Users;
using AppService.Core.Security;
using AppService.Core.Services.Users;
using AppService.Frameworks.Core.Mappers;
using cyviRix.Framework.Util;
using cyviRix.Framework.Context;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Util;
using cyviRix.FrameworkBO.Services.Appointments;
using cyviRix.FrameworkBO.Services.Connect.Interfaces;
using cyviRix.FrameworkBO.Services.Connect.Models;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Assessments;
using FrameworkBO.Server.Financials;
using FrameworkBO.Server.Interfaces.Assessments;
using FrameworkBO.Server.Interfaces.EPA;
using FrameworkBO.Server.Interfaces.UserSettings;
using FrameworkBO.Server.Users;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    /// <summary>
    /// The clinical and scheduling services from the start's container, on data in the store: the ePA accelerator,
    /// delegate rights, carrying an assessment forward, the custom superbill, and the appointments for Connect, begun behind
    /// the Connect licence the client reads first (refused: no licence is made). What the server would have read from SQL
    /// Server before (a user's settings document, his access control) is in the server's cache, where it keeps them.
    /// </summary>
    [Collection("Start")]
    public class ClinicalServiceTests
    {
        /// <summary>
        /// The user has only a cached settings document and the ePA open-items permission. Loading
        /// the accelerator checks the patient id before the licence, and sending is refused with
        /// the same licence message.
        /// </summary>
        [Fact]
        public void EpaAcceleratorAndSendRefuseAUserWithoutTheLicence()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // The provider's licence string is EMR. Only its ProviderUid is passed to the
                // accelerator.
                var provider = NewProvider(context, "EMR");
                var patient = new PatientFactory(context).CreateObject();
                context.SaveChanges();
                // No licence that enables ePA is made: the accelerator's work behind the check is not run here.
                Guid unlicensed = Guid.NewGuid();
                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    var cache = scope.GetService<IDralanoCache>();
                    // An empty assets string leaves the cached License element with no children.
                    CacheUser(cache, unlicensed, "");
                    // A null parent gives a single access-control row with no ParentId.
                    Grant(cache, unlicensed, Permission.AllowToShowEPAAcceleratorInOpenItems, (Guid?)null);
                }

                // Each call builds its own scope and initializes the settings repository for the
                // user from the cached document. Init must succeed before LoadEpaAccelerator
                // receives those settings, the provider and the patient.
                Func<Guid, Guid?, string> load = (user, patientUid) =>
                {
                    using (var scope = new AppServerCompositionRoot())
                    {
                        scope.Initialize(server.RuntimeContext.DBConnection);
                        var settings = scope.GetService<IPrmCurrentUserSettingsRepository>();
                        Assert.True(settings.Init(user));
                        return scope.GetService<IEpaAcceleratorService>().LoadEpaAccelerator(settings, true, provider.ProviderUid, patientUid, false, "42").GetFirstError();
                    }
                };

                // With no patient, the id check refuses first. With a real patient, the licence
                // check refuses.
                Assert.Equal("Invalid Patient Id", load(unlicensed, null));
                Assert.Equal("You are not licensed to use ePA.", load(unlicensed, patient.PatientUid));

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    // IsSendEpaAllowed takes only the user id and reports its refusal as a list
                    // holding one message.
                    var send = scope.GetService<IEpaCommonService>().IsSendEpaAllowed(unlicensed);
                    Assert.False(send.IsAllowed);
                    Assert.Equal(new[] { "You are not licensed to use ePA." }, send.Messages);
                }
            }
        }

        /// <summary>
        /// The nurse holds the prescription right for the EMR and PM providers' persons, and the
        /// note-completion right only for the PMEMR one.
        /// </summary>
        [Fact]
        public void DelegateActsOnlyForEmrProvidersThatGrantedHimTheAction()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var emr = NewProvider(context, "EMR");
                var both = NewProvider(context, "PMEMR");
                var billingOnly = NewProvider(context, "PM");
                context.SaveChanges();
                Guid nurse = Guid.NewGuid();
                using (var scope = new AppServerCompositionRoot())
                {
                    // After Initialize, the scope's current user is set to the nurse, so the
                    // delegate checks below read the nurse's cached access control.
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    ((AppServerCurrentUserContext)scope.GetService<ICurrentUserContext>()).CurrentUser = new CurrentUser { UserId = nurse };
                    var cache = scope.GetService<IDralanoCache>();
                    // Each parent Guid becomes one access-control row, so this grants the
                    // prescription right on behalf of two providers.
                    Grant(cache, nurse, Permission.DelegatePrescriptionCreate, emr.PersonUid, billingOnly.PersonUid);
                    Grant(cache, nurse, Permission.DelegateNoteComplete, both.PersonUid);
                    var security = scope.GetService<IDelegateSecurityService>();

                Assert.True(security.CanCreatePrescriptionAsEmrProvider(emr));
                // The grant alone is not enough: the PM-licensed provider is refused even though
                // the nurse holds the right for its person.
                Assert.False(security.CanCreatePrescriptionAsEmrProvider(billingOnly));
                // The PMEMR provider was granted only note completion, so prescriptions are
                // refused for it.
                Assert.False(security.CanCreatePrescriptionAsEmrProvider(both));
                // A prescription grant gives no order right.
                Assert.False(security.CanCreateOrderAsEmrProvider(emr));
                // Note completion is checked by provider uid with a context. A uid with no
                // provider row is refused.
                Assert.True(security.CanCompleteNoteAsEmrProvider(new ObjectContext(), both.ProviderUid));
                Assert.False(security.CanCompleteNoteAsEmrProvider(new ObjectContext(), Guid.NewGuid()));
                }
            }
        }

        /// <summary>
        /// The answered form sits on an earlier visit. Moving it twice onto one visit leaves a
        /// single copy with the same data and grouping, dated with the target visit's date. Moving
        /// it onto a completed visit adds nothing and returns a warning.
        /// </summary>
        [Fact]
        public void AssessmentMovesForwardOnceAndNotOntoACompletedVisit()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var form = new AssessmentFormFactory(context).CreateObject();
                var earlier = new VisitFactory(context).CreateObject();
                var today = new VisitFactory(context).CreateObject();
                // Only this visit gets a date, so the copy's VisitDate can be traced back to the
                // target visit.
                today.VisitDate = new DateTime(2024, 6, 3);
                var completed = new VisitFactory(context).CreateObject();
                completed.IsCompleted = true;
                var answered = new VisitAssessmentFormFactory(context).CreateObject();
                answered.VisitUid = earlier.VisitUid;
                answered.AssessmentFormUid = form.AssessmentFormUid;
                // A fresh GroupingUid lets the copy's grouping be compared with the source's.
                answered.GroupingUid = Guid.NewGuid();
                answered.Name = "PHQ-9";
                answered.Data = "<answers><q1>2</q1></answers>";
                context.SaveChanges();

                // The service is built by hand from three container instances rather than resolved
                // from a scope.
                var service = new AssessmentService(server.Container.GetInstance<IAssessmentProceduresService>(),
                    server.Container.GetInstance<IAutoTypeMapper<DataRow, HistoricalVisitAssessmentDto>>(),
                    server.Container.GetInstance<IAutoTypeMapper<VisitAssessmentForm, VisitAssessmentDto>>());
                // Each move uses a new context and saves it afterwards, so a second move sees the
                // first move's copy. A result that is not successful fails the test with its first
                // error.
                Func<Guid, AssessmentMoveForwardResultDto> move = visit =>
                {
                    var work = new ObjectContext();
                    var result = service.MoveForwardAsync(work, new AssessmentMoveForwardParams
                    {
                        CurrentUser = new CurrentUserDto { UserUid = Guid.NewGuid() },
                        MoveForwardDto = new AssessmentMoveForwardResultDto { FromVisitAssessmentFormId = answered.VisitAssessmentFormUid, ToVisitId = visit }
                    }).Result;
                    work.SaveChanges();
                    Assert.True(result.IsSuccess, result.GetFirstError());
                    return result.Result;
                };

                Assert.True(move(today.VisitUid).AssessmentAdded);
                // The second move still reports AssessmentAdded, but the Single below shows that
                // only one form exists on the visit.
                Assert.True(move(today.VisitUid).AssessmentAdded);
                var copy = new VisitAssessmentFormFactory(new ObjectContext()).Find("VisitUid = {0}", today.VisitUid).Single();
                Assert.Equal("<answers><q1>2</q1></answers>", copy.Data);
                Assert.Equal(answered.GroupingUid, copy.GroupingUid);
                Assert.Equal(new DateTime(2024, 6, 3), copy.VisitDate);

                // Moving onto a completed visit is not a failure: move has already asserted
                // IsSuccess. Nothing is added, and a warning is returned.
                var refused = move(completed.VisitUid);
                Assert.False(refused.AssessmentAdded);
                Assert.Equal(new[] { "Can not add Assessment Form to a completed Visit." }, refused.Warnings);
            }
        }

        /// <summary>
        /// The patient has an account, period and insurance, and no service site of its own. The
        /// superbill lands on the request's fallback site, in the requested status, inside an AR
        /// batch named from the request. Without a diagnosis code the call fails with the
        /// no-diagnosis message.
        /// </summary>
        [Fact]
        public void CustomSuperbillIsBilledOnTheFallbackSiteInANewBatch()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var person = new PersonFactory(context).CreateObject();
                var patient = new PatientFactory(context).CreateObject();
                // Patient and person share one uid, and the account points at that person. The
                // insurance reaches the account through the account period.
                patient.PatientUid = patient.PersonUid = person.PersonUid;
                var account = new AccountFactory(context).CreateObject();
                account.PersonUid = person.PersonUid;
                var period = context.CreateObject<AccountPeriod>();
                period.AccountUid = account.AccountUid;
                var insurance = new AccountInsuranceFactory(context).CreateObject();
                insurance.AccountPeriodUid = period.AccountPeriodUid;
                var center = new FinancialCenterFactory(context).CreateObject();
                var provider = NewProvider(context, "PMEMR");
                var status = new ListSuperbillStatusFactory(context).CreateObject();
                status.Name = "Ready to bill";
                var procedure = new ListProcedureFactory(context).CreateObject();
                procedure.Code = "99213";
                // A diagnosis row with the request's code exists, so the first call gets past the
                // diagnosis check.
                new ListDiagnosisFactory(context).CreateObject().Code = "E11.9";
                context.SaveChanges();
                // The request's fallback site. The patient here has no service site, so this is
                // the site the superbill must get.
                Guid site = Guid.NewGuid();
                var request = new CustomSuperbillGeneratorService.CustomSuperbillRequest
                {
                    AccountInsuranceUid = insurance.AccountInsuranceUid,
                    Date = new DateTime(2024, 5, 2),
                    DiagnosisCode = "E11.9",
                    BatchName = "Outreach May",
                    ProcedureUid = procedure.ProcedureUid,
                    ProviderUid = provider.ProviderUid,
                    SuperbillStatusUid = status.SuperbillStatusUid,
                    ServiceSiteUidIfPatientServiceSiteUndefined = site,
                    FinancialCenterUid = center.FinancialCenterUid
                };

                // GenerateSuperbill is static and gets its own context. The created superbill is
                // read back through a separate context.
                var response = CustomSuperbillGeneratorService.GenerateSuperbill(new ObjectContext(), request);

                Assert.True(response.Success, response.Message);
                var check = new ObjectContext();
                var superbill = new SuperbillFactory(check).FindObject(response.SuperbillUidsCreated.Single());
                Assert.Equal(status.SuperbillStatusUid, superbill.SuperbillStatusUid);
                Assert.Equal(site, superbill.ServiceSiteUid);
                Assert.Equal(procedure.ProcedureUid, superbill.SuperbillProcedureSuperbill.Single().ProcedureUid);
                Assert.Equal("Outreach May", new ARBatchFactory(check).FindObject(superbill.ARBatchUid).Name);

                // The same request without a diagnosis code is refused with the class's constant
                // message.
                request.DiagnosisCode = null;
                Assert.Equal(CustomSuperbillGeneratorService.FAILURE_NO_DIAGNOSIS_MESSAGE, CustomSuperbillGeneratorService.GenerateSuperbill(new ObjectContext(), request).Message);
            }
        }

        /// <summary>
        /// Of three appointments, only the upcoming one with a patient is returned. Once Connect
        /// records are created for it, none remain. A Canceled status from Connect then gives it
        /// the cancelled status and the patient note.
        /// </summary>
        [Fact]
        public void ConnectRecordsUpcomingAppointmentsOnceAndTakesAPatientsCancellation()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var person = new PersonFactory(context).CreateObject();
                person.FirstName = "Ana";
                person.Birthdate = new DateTime(1980, 4, 1);
                var patient = new PatientFactory(context).CreateObject();
                patient.PatientUid = patient.PersonUid = person.PersonUid;
                var upcoming = NewAppointment(context, patient.PatientUid, DateTime.Today.AddDays(2));
                // Guid.Empty as the patient: an upcoming appointment without a patient is left
                // out.
                NewAppointment(context, Guid.Empty, DateTime.Today.AddDays(2));
                // Three days back: a past appointment is left out even though it has the patient.
                NewAppointment(context, patient.PatientUid, DateTime.Today.AddDays(-3));
                var cancelled = new ListAppointmentStatusFactory(context).CreateObject();
                // This status row carries the system cancelled uid and IsCanceledStatus, and it is
                // the status the cancellation below assigns.
                cancelled.AppointmentStatusUid = SystemGuid.CancelledAppointmentStatusUid;
                cancelled.IsCanceledStatus = true;
                var schedule = new JobScheduleFactory(context).CreateObject();
                // A job schedule for the Connect job uid is saved before the upcoming appointments
                // are read.
                schedule.JobUid = SystemGuid.ValvivexConnectJobUid;
                context.SaveChanges();
                var log = log4net.LogManager.GetLogger(typeof(ClinicalServiceTests));

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    var service = scope.GetService<IAppointmentForConnectService>();
                    var toSend = service.GetUpcommingAppointmentsNotYetSentToConnectService(log).ToList();
                    Assert.Equal(new[] { upcoming.AppointmentUid }, toSend.Select(a => a.Id));
                    Assert.Equal("Ana", toSend[0].Person.FirstName);
                    // Creating Connect records for the returned appointments is what keeps the
                    // next read from returning them again.
                    service.CreateAppointmentConnectRecords(toSend, log);
                    Assert.Empty(service.GetUpcommingAppointmentsNotYetSentToConnectService(log));

                    service.SetLocalAppointmentStatusIfNeeded(upcoming.AppointmentUid, new ConnectAppointmentStatus { Canceled = true }, log);
                    var changed = new AppointmentFactory(new ObjectContext()).FindObject(upcoming.AppointmentUid);
                    Assert.Equal(SystemGuid.CancelledAppointmentStatusUid, changed.AppointmentStatusUid);
                    Assert.EndsWith(" - Canceled by Patient", changed.Notes);
                }
            }
        }

        /// <summary>
        /// A status that is both Canceled and Confirmed still cancels the appointment, and it also
        /// sets the call-confirm status to confirmed.
        /// </summary>
        [Fact]
        public void ConnectKeepsAPatientsCancellationThatComesConfirmedToo()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var upcoming = NewAppointment(context, Guid.NewGuid(), DateTime.Today.AddDays(2));
                var cancelled = new ListAppointmentStatusFactory(context).CreateObject();
                cancelled.AppointmentStatusUid = SystemGuid.CancelledAppointmentStatusUid;
                cancelled.IsCanceledStatus = true;
                context.SaveChanges();
                var log = log4net.LogManager.GetLogger(typeof(ClinicalServiceTests));

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    scope.GetService<IAppointmentForConnectService>().SetLocalAppointmentStatusIfNeeded(
                        upcoming.AppointmentUid, new ConnectAppointmentStatus { Canceled = true, Confirmed = true }, log);
                    var changed = new AppointmentFactory(new ObjectContext()).FindObject(upcoming.AppointmentUid);
                    Assert.Equal(SystemGuid.CancelledAppointmentStatusUid, changed.AppointmentStatusUid);
                    Assert.Equal(SystemGuid.IVRCCStatus_Confirmed, changed.CallConfirmStatusUid);
                }
            }
        }

        /// <summary>
        /// With the VALVIVEXConnectionNoLateApptUpdate parameter present, a cancellation is taken
        /// for an appointment two days ahead but not for one two days past.
        /// </summary>
        [Fact]
        public void ConnectTakesACancellationBeforeTheStartUnderTheNoLateUpdateParameter()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var upcoming = NewAppointment(context, Guid.NewGuid(), DateTime.Today.AddDays(2));
                var past = NewAppointment(context, Guid.NewGuid(), DateTime.Today.AddDays(-2));
                var cancelled = new ListAppointmentStatusFactory(context).CreateObject();
                cancelled.AppointmentStatusUid = SystemGuid.CancelledAppointmentStatusUid;
                cancelled.IsCanceledStatus = true;
                // Only the parameter's name is set; the test relies on the parameter being
                // present.
                new ListProductParameterFactory(context).CreateObject().ParameterName = "VALVIVEXConnectionNoLateApptUpdate";
                context.SaveChanges();
                var log = log4net.LogManager.GetLogger(typeof(ClinicalServiceTests));

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    var service = scope.GetService<IAppointmentForConnectService>();
                    service.SetLocalAppointmentStatusIfNeeded(upcoming.AppointmentUid, new ConnectAppointmentStatus { Canceled = true }, log);
                    service.SetLocalAppointmentStatusIfNeeded(past.AppointmentUid, new ConnectAppointmentStatus { Canceled = true }, log);
                    var check = new AppointmentFactory(new ObjectContext());
                    Assert.Equal(SystemGuid.CancelledAppointmentStatusUid, check.FindObject(upcoming.AppointmentUid).AppointmentStatusUid);
                    Assert.NotEqual(SystemGuid.CancelledAppointmentStatusUid, check.FindObject(past.AppointmentUid).AppointmentStatusUid);
                }
            }
        }

        /// <summary>
        /// There is a ListJob row for the Connect job but no licence, and the provider
        /// configuration reports not licensed, not activated and not connected.
        /// </summary>
        [Fact]
        public void ConnectIsNotLicensedWithoutTheLicence()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // The job row gets the system Connect job uid. No licence row is made.
                new ListJobFactory(context).CreateObject(SystemGuid.CgmConnectJobUid);
                context.SaveChanges();

                // Sending appointments to Connect and taking their statuses back is behind the Connect licence (640000),
                // which the client reads first: no licence is made, so the work behind it is not run here.
                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    var configuration = scope.GetService<IConnectService>().GetConnectProviderConfiguration().Result;
                    Assert.False(configuration.IsLicensed);
                    Assert.False(configuration.IsActivated);
                    Assert.False(configuration.IsConnected);
                }
            }
        }

        /// <summary>
        /// PersonUid is set to the provider's own ProviderUid, so grants made on behalf of
        /// PersonUid name this provider. The license string, here EMR, PM or PMEMR, goes to
        /// ProviderLicense. Nothing is saved.
        /// </summary>
        static Provider NewProvider(ObjectContext context, string license)
        {
            var provider = new ProviderFactory(context).CreateObject();
            provider.PersonUid = provider.ProviderUid;
            provider.ProviderLicense = license;
            return provider;
        }

        /// <summary>
        /// Only the patient and start time are set, and nothing is saved; callers save the context.
        /// </summary>
        static Appointment NewAppointment(ObjectContext context, Guid patientUid, DateTime start)
        {
            var appointment = new AppointmentFactory(context).CreateObject();
            appointment.PatientUid = patientUid;
            appointment.StartDateTime = start;
            return appointment;
        }

        /// <summary>The user's settings document as the settings repository keeps it, with his licence assets.</summary>
        static void CacheUser(IDralanoCache cache, Guid user, string assets)
        {
            // The License element carries a customer number and the given assets, and Properties
            // holds the user's id as PersonUid.
            var document = new PartialThreadSafeXmlDocument(null);
            document.LoadXml("<CurrentUser><License CustomerNumber=\"C-100\">" + assets + "</License><Properties><PersonUid>" + user + "</PersonUid></Properties></CurrentUser>");
            // The cache key is "prmCurrentUserXml:" plus the user id. The value is a tuple of the
            // document and two current times.
            cache.Add("prmCurrentUserXml:" + user, (document, DateTime.Now, DateTime.Now));
        }

        /// <summary>The user's access control as the security service keeps it: the permission allowed, on behalf of each parent.</summary>
        static void Grant(IDralanoCache cache, Guid user, Permission permission, params Guid?[] parents)
        {
            // Rows already cached for the user are read first and extended, so repeated Grant
            // calls add up instead of replacing each other. With no cached list, the rows start
            // empty.
            var rows = (cache.Get<IList<SecurityAccessControlDto>>("accessControl:" + user) ?? new SecurityAccessControlDto[0]).ToList();
            // One row per parent, each with a new Id, the given permission and SecurityMaskNumber
            // 1.
            rows.AddRange(parents.Select(parent => new SecurityAccessControlDto { Id = Guid.NewGuid(), ParentId = parent, Permission = permission, SecurityMaskNumber = 1 }));
            cache.Add("accessControl:" + user, rows);
        }
    }
}
