/*
 * The first test builds a visit in the store with a procedure, the diagnosis it points to and a
 * current problem. It points the CareTrak partner row's AdditionalOutboundXML at a local
 * CareTrakServer and resolves IPersiviaCareTrakService from an AppServerCompositionRoot
 * initialised on the server's DB connection. It then checks the launch URL and the page the server
 * renders for it. The second test only asks the configuration whether a provider the partner row
 * does not list is licensed.
 */
using System;
using System.IO;
using System.Net.Http;
using AppService.Core.Models.Persivia;
using cyviRix.FrameworkBO.Interfaces.Persivia;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.Persivia.Configuration;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.Persivia;
using Xunit;

namespace FrameworkBO.Tests.Interoperability
{
    /// <summary>
    /// The CareTrak launch is behind the Persivia licence of the visit's provider, which the client asks the partner's
    /// configuration first (IsProviderLicensed: the providers the CareTrak partner row lists); an unlisted provider is
    /// refused. Behind the check the client calls IPersiviaCareTrakService from the start's container, as the first test
    /// does (its partner row lists no provider), against the CareTrak stand-in the partner's settings point at.
    /// </summary>
    [Collection("Start")]
    public class CareTrakLaunchTests
    {
        [Fact]
        public void CareTrakLaunchOpensASessionForTheVisitsPatientAndCodes()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var caretrak = new CareTrakServer())
            {
                // These credentials must equal the userName and password in the partner XML for
                // authentication at /auth to succeed.
                caretrak.RegisterClient("clinic", "s3cret");
                var oc = new ObjectContext();
                var partner = new ListIntegrationPartnerFactory(oc).CreateObject(SystemGuid.ListIntegrationPartnerPersiviaCareTrakUid);
                // TrimEnd keeps "/auth" and "/ui" from producing a double slash. The expected
                // launch URL uses ProdBaseUrl, so TestBaseUrl is never the one used.
                partner.AdditionalOutboundXML = "<caretrak ProdBaseUrl=\"" + caretrak.BaseUrl.TrimEnd('/') + "\" TestBaseUrl=\"http://127.0.0.1:9/\" AuthEndPoint=\"/auth\" iframeEndPoint=\"/ui\" userName=\"clinic\" password=\"s3cret\" />";
                Person person = new PersonFactory(oc).CreateObject();
                person.FirstName = "Ana";
                person.LastName = "Rivera";
                // The page shows this birth date as 1980-04-02.
                person.Birthdate = new DateTime(1980, 4, 2);
                Patient patient = new PatientFactory(oc).CreateObject();
                patient.PersonUid = person.PersonUid;
                Visit visit = new VisitFactory(oc).CreateObject();
                visit.PatientUid = patient.PatientUid;
                visit.VisitDate = new DateTime(2026, 5, 4);
                ListProcedure mri = new ListProcedureFactory(oc).CreateObject();
                mri.Code = "70551";
                VisitProcedure procedure = new VisitProcedureFactory(oc).CreateObject();
                procedure.VisitUid = visit.VisitUid;
                procedure.ProcedureUid = mri.ProcedureUid;
                procedure.Code = "70551";
                VisitDiagnosis migraine = new VisitDiagnosisFactory(oc).CreateObject();
                migraine.VisitUid = visit.VisitUid;
                migraine.Code10 = "G43.909";
                // This links the procedure to its diagnosis, so G43.909 appears with CPT 70551 on
                // the page.
                VisitProcedureDiagnosis pointer = new VisitProcedureDiagnosisFactory(oc).CreateObject();
                pointer.VisitProcedureUid = procedure.VisitProcedureUid;
                pointer.VisitDiagnosisUid = migraine.VisitDiagnosisUid;
                pointer.DisplayOrder = 1;
                PatientProblemDiagnosisHistory hypertension = new PatientProblemDiagnosisHistoryFactory(oc).CreateObject();
                hypertension.PatientUid = patient.PatientUid;
                hypertension.Code10 = "I10";
                // Both flags are set, so the row counts as a current patient problem and I10 is
                // listed among the problems.
                hypertension.IsPatientProblem = true;
                hypertension.IsCurrentHistoryRow = true;
                oc.SaveChanges();

                // The composition root has its own container and must be initialised with the
                // connection before GetService.
                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    // The visit is passed as a string uid, and .Result blocks on the async launch.
                    var launch = scope.GetService<IPersiviaCareTrakService>()
                        .OpenUiAsyncCareTrak(new ObjectContext(), new PersiviaCareTrakDto { VisitUid = visit.VisitUid.ToString() }).Result;

                    // On failure the error description becomes the assertion message.
                    Assert.True(launch.IsSuccess, launch.GetErrorDescription());
                    Assert.Null(launch.Result.Error);
                    // Url is the base URL plus iframeEndPoint. UrlWithQueryParams adds the session
                    // parameters the page needs.
                    Assert.Equal(caretrak.BaseUrl.TrimEnd('/') + "/ui", launch.Result.Url);
                    using (var client = new HttpClient())
                    {
                        var page = client.GetStringAsync(launch.Result.UrlWithQueryParams).Result;
                        // The page text joins name and birth date, the procedure code, the linked
                        // diagnosis and the current problems in this order.
                        Assert.Contains("Ana Rivera (1980-04-02), CPT 70551, ICD-10 G43.909, problems I10", page);
                    }
                }
            }
        }
        /// <summary>
        /// The partner XML lists no provider, so the licence check must refuse.
        /// </summary>
        [Fact]
        public void AProviderThePartnerDoesNotLicenseIsRefusedTheLaunch()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                var partner = new ListIntegrationPartnerFactory(oc).CreateObject(SystemGuid.ListIntegrationPartnerPersiviaCareTrakUid);
                partner.AdditionalOutboundXML = "<caretrak ProdBaseUrl=\"http://127.0.0.1:9/\" AuthEndPoint=\"/auth\" iframeEndPoint=\"/ui\" userName=\"clinic\" password=\"s3cret\" />";
                Provider provider = new ProviderFactory(oc).CreateObject();
                // The provider gets a person row before saving.
                provider.PersonUid = new PersonFactory(oc).CreateObject().PersonUid;
                oc.SaveChanges();

                Assert.False(scope.GetService<IPersiviaCareTrakConfiguration>().IsProviderLicensed(new ObjectContext(), provider.ProviderUid));
            }
        }
    }
}
