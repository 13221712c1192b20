/*
 * Runs the patient-responsibility estimator and partner-statement services against rows saved in
 * the test store. Each service is resolved from an AppServerCompositionRoot scope initialized on
 * the started server's database connection. Every test writes its rows through an ObjectContext
 * and saves them before the scope asks a service. It then checks the answer and, where it matters,
 * what was stored. The PDF test also starts an identity server and a loopback estimate API, and
 * points product parameters at them through the Parameter helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using AppService.Caching.InMemory;
using AppService.Core.Models.PatientResponsibilityEstimate.Service;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models.ClearGage;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Identity;
using FrameworkBO.Server.Interfaces.Partner.Statements;
using FrameworkBO.Server.Interfaces.PatientResponsibilityEstimator;
using FrameworkBO.Server.PatientResponsibilityEstimator;
using FrameworkBO.Util;
using Neo.Core;
using Stubs.PlatformServices;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    /// <summary>
    /// The patient-responsibility estimate and statements to partners, resolved from the start's container in a
    /// scope over its database, on data made in the store. The estimate's licence check is the client's: no licence is
    /// made, so the check refuses, and the server's service is run as the client runs it once its check has passed.
    /// </summary>
    [Collection("Start")]
    public class EstimateAndPartnerStatementTests
    {
        // Begins behind the client's licence check: the details the client asks for once its check has passed.
        [Fact]
        public void EstimateOfAnAppointmentWithASuperbillGathersTheSuperbillsProviderAndProcedures()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var appointment = new AppointmentFactory(context).CreateObject();
                var superbill = new SuperbillFactory(context).CreateObject();
                // The request carries only the appointment id, so this AppointmentUid is what ties
                // the request to the superbill.
                superbill.AppointmentUid = appointment.AppointmentUid;
                // Both Guids are fresh. Only the claiming provider is compared later, as
                // ProviderId.
                superbill.PatientUid = System.Guid.NewGuid();
                superbill.ClaimingProviderUid = System.Guid.NewGuid();
                var procedures = new List<ListProcedure>();
                // Each code gets its own ListProcedure row and a SuperbillProcedure line linking
                // it to the superbill. The procedures list keeps the rows for the final
                // comparison.
                foreach (var code in new[] { "99213", "93000" })
                {
                    var procedure = new ListProcedureFactory(context).CreateObject();
                    procedure.Code = code;
                    procedures.Add(procedure);
                    var line = new SuperbillProcedureFactory(context).CreateObject();
                    line.SuperbillUid = superbill.SuperbillUid;
                    line.ProcedureUid = procedure.ProcedureUid;
                }
                // Saved before the scope is made, so the service, reading through the server's
                // database connection, can find the rows.
                context.SaveChanges();

                GetGatherDetailsResponse response;
                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    // .Result blocks on the task, so the response is in hand before the scope is
                    // disposed.
                    response = scope.GetService<IPatientResponsibilityEstimatorService>()
                        .GetGatherDetails(new GetGatherDetailsRequest { AppointmentId = appointment.AppointmentUid.ToString() }).Result;
                }

                Assert.True(response.Success, response.FailureMessage);
                Assert.Equal(superbill.ClaimingProviderUid, response.GatherDetailsResponse.ProviderId);
                // Both sides are ordered by Guid, so the check ignores the order in which the
                // service returns the procedure ids.
                Assert.Equal(procedures.Select(p => p.ProcedureUid).OrderBy(u => u), response.GatherDetailsResponse.ProcedureIds.OrderBy(u => u));
            }
        }

        // A superbill with no service date cannot be estimated: the session request says why, not that the patient is missing.
        [Fact]
        public void SessionRequestForASuperbillWithoutAServiceDateReportsTheFailure()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var superbill = new SuperbillFactory(context).CreateObject();
                // The superbill gets a PatientUid but no appointment. The assertion that the
                // status is not PatientNotFound shows the failure comes after the patient lookup.
                superbill.PatientUid = System.Guid.NewGuid();
                context.SaveChanges();

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    var result = scope.GetService<IPatientResponsibilityEstimatorUtility>()
                        .GetPatientResponsibilityEstimatorPostSessionRequest(new CreateSessionRequest { SuperbillId = superbill.SuperbillUid.ToString() });

                    Assert.NotEqual(UtilityResponseStatusEnum.PatientNotFound, result.Status);
                    // The utility returns the failure in its result, with a message beginning
                    // "Exception: ", instead of throwing.
                    Assert.StartsWith("Exception: ", result.FailureMessage);
                }
            }
        }

        // The estimate's licence check, which the client makes before it asks for an estimate: with no licence it refuses.
        [Fact]
        public void EstimateIsRefusedWithoutTheEstimateLicence()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);

                // IsLicenced is asked on a database where no licence row was created.
                Assert.False(scope.GetService<IPatientResponsibilityEstimatorService>().IsLicenced());
            }
        }

        // The estimate's PDF is filed in the chart even when its JSON (read only for the file name) cannot be fetched.
        [Fact]
        public void EstimatePdfIsAttachedWhenTheEstimateJsonCannotBeFetched()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var identity = new IdentityServerStandIn("api-key-3"))
            using (var estimator = new EstimateApiStandIn())
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                // The cached identity and estimator client entries are removed, so the clients in
                // use are built from the parameters saved below.
                scope.GetService<IDralanoCache>().Remove(IdentityApiRepository.IdentityClientCacheKey);
                scope.GetService<IDralanoCache>().Remove(PatientResponsibilityEstimatorApiRepository.PatientResponsibilityEstimatorClientCacheKey);
                var context = new ObjectContext();
                Parameter(context, "IdentityApi.BaseUrl", identity.BaseUrl);
                // The API key is stored encrypted with IdentityApiRepository.IdentityHash.
                Parameter(context, "IdentityApi.ApiKey", StringCipher.Encrypt(identity.ApiKey, IdentityApiRepository.IdentityHash));
                Parameter(context, "IdentityApi.GrantType", "client_credentials");
                // The client secret and client id rows are created with fixed SystemGuid keys, and
                // both have empty values.
                Parameter(context, "IdentityApi.Dralano.ClientSecret", string.Empty, SystemGuid.IdentityApiDralanoClientSecret);
                Parameter(context, "IdentityApi.Dralano.ClientId", string.Empty, SystemGuid.IdentityApiDralanoClientId);
                Parameter(context, "PatientResponsibilityEstimatorApi.BaseUrl", estimator.BaseUrl);
                Person person = new PersonFactory(context).CreateObject();
                Patient patient = new PatientFactory(context).CreateObject();
                // Linking the patient to a saved person row gives the service a person behind the
                // patient id it is sent.
                patient.PersonUid = person.PersonUid;
                context.SaveChanges();

                // Result is read twice: the first waits on the task, and the second unwraps the
                // service's own result object.
                var response = scope.GetService<IPatientResponsibilityEstimatorService>().GetAndAttachEstimatePdfToPatient(
                    new AttachEstimatePdfToPatientRequest { PatientId = patient.PatientUid.ToString(), SessionToken = "s-1" }).Result.Result;

                Assert.True(response.Success);
                Attachment attachment = new AttachmentFactory(new ObjectContext()).FindObject(response.NewAttachmentUid);
                // Because the JSON cannot be read, the file name carries the "_NONE_" part in
                // front of "Estimate.pdf".
                Assert.EndsWith("_NONE_Estimate.pdf", attachment.FileName);
            }
        }

        /// <summary>
        /// Adds a product parameter to the context without saving it. When uid is given, the row is
        /// created with that key; otherwise the factory picks one. Callers save the context
        /// themselves.
        /// </summary>
        static void Parameter(ObjectContext context, string name, string value, Guid? uid = null)
        {
            var parameter = uid.HasValue ? new ListProductParameterFactory(context).CreateObject(uid.Value) : new ListProductParameterFactory(context).CreateObject();
            parameter.ParameterName = name;
            parameter.StringValue = value;
        }

        /// <summary>The estimate API: its PDF answers, its JSON breaks off part way.</summary>
        sealed class EstimateApiStandIn : LoopbackHttpServer
        {
            public EstimateApiStandIn() : base("EstimateApi") { }

            protected override void Answer(HttpListenerContext context, string path, byte[] body)
            {
                // Any path ending in /pdf gets a 200 response whose body begins with the PDF
                // signature, typed application/pdf.
                if (path.EndsWith("/pdf"))
                {
                    Reply(context, 200, "%PDF-", "application/pdf");
                    return;
                }
                // Every other path announces 100 bytes, writes only one byte and then aborts the
                // response. The reader therefore sees the connection cut before the body is
                // complete.
                context.Response.ContentLength64 = 100;
                context.Response.OutputStream.Write(new byte[] { 123 }, 0, 1);
                context.Response.Abort();
            }
        }

        /// <summary>
        /// With the practice limit at one and two external ids requested, the service returns an
        /// error naming both counts, and no batch process row is written.
        /// </summary>
        [Fact]
        public void StatementRequestForMorePartiesThanThePracticeAllowsIsRefusedBeforeABatchIsMade()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var limit = new ListProductParameterFactory(context).CreateObject();
                // The limit comes from this product parameter's IntegerValue.
                limit.ParameterName = "PartnerStatements.MaxResponsibleParties";
                limit.IntegerValue = 1;
                // Only R-1 has a row. The refusal names the count of two, not the unknown R-404.
                new AccountResponsiblePartyFactory(context).CreateObject().ExternalID = "R-1";
                context.SaveChanges();

                ClearGageStatementCreationDto result;
                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    result = scope.GetService<IPartnerStatementService>()
                        .CreateStatementsForClearGage(new ClearGateStatementRequest { ResponsiblePartyExternalIds = new List<string> { "R-1", "R-404" } }).Result;
                }

                Assert.False(result.IsSuccess);
                Assert.Equal("Too many ResponsibleParties requested, received count = 2 max allowed = 1", result.Error);
                // A fresh context finds no BatchProcess rows, so nothing was stored for the
                // refused request.
                Assert.Empty(new BatchProcessFactory(new ObjectContext()).FindAllObjects());
            }
        }
    }
}
