using System;
using System.IO;
using AppService.Core.Models.AucCdsm;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Cdsm.Persivia;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.Persivia;
using Xunit;

namespace FrameworkBO.Tests.Orders
{
    /// <summary>
    /// The AUC check of an imaging order is behind the ordering provider's Persivia licence, which the client asks the
    /// partner's configuration first (IsProviderLicensed: the providers the Persivia AUC CDSM partner row lists); an
    /// unlisted provider is refused. Behind the check the client calls the service the server's composition root hands
    /// out, as the first test does (its partner row lists no provider): the visit's patient, provider and procedure open
    /// an ordering session at the CDSM server (the partner in test mode, its test URL product parameter pointing at the
    /// stand-in), whose token opens the server's UI; wrong partner credentials end in the server's refusal.
    /// </summary>
    [Collection("Start")]
    public class AucImagingCheckTests
    {
        [Fact]
        public void ImagingOrderOpensACdsmSessionWithThePatientAndProcedure()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var cdsm = new PersiviaCdsmStandIn("clinic", "s3cret"))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                ListProductParameter.SetParameterValue(oc, "Persivia AUC CDSM URL - Test", cdsm.BaseUrl);
                ListIntegrationPartner partner = new ListIntegrationPartnerFactory(oc).CreateObject(SystemGuid.ListIntegrationPartnerPersiviaAucCdsmUid);
                partner.TestMode = true;
                partner.AdditionalOutboundXML = "<options userName=\"clinic\" password=\"s3cret\" />";
                Person doctor = new PersonFactory(oc).CreateObject();
                doctor.FirstName = "Ada";
                doctor.LastName = "Stone";
                Provider provider = new ProviderFactory(oc).CreateObject();
                provider.PersonUid = doctor.PersonUid;
                provider.NPI = "1234567893";
                Person person = new PersonFactory(oc).CreateObject();
                person.FirstName = "Liam";
                person.LastName = "Hart";
                person.Birthdate = new NeoDate(new DateTime(1980, 3, 7));
                ListGender male = new ListGenderFactory(oc).CreateObject();
                male.ANSICode = "M";
                person.GenderUid = male.GenderUid;
                Patient patient = new PatientFactory(oc).CreateObject();
                patient.PersonUid = person.PersonUid;
                patient.ExternalID = "MRN-77";
                Visit visit = new VisitFactory(oc).CreateObject();
                visit.PatientUid = patient.PatientUid;
                visit.ProviderUid = provider.ProviderUid;
                ListProcedure mri = new ListProcedureFactory(oc).CreateObject();
                mri.Code = "70551";
                VisitProcedure order = new VisitProcedureFactory(oc).CreateObject();
                order.VisitUid = visit.VisitUid;
                order.ProcedureUid = mri.ProcedureUid;
                order.Code = "70551";
                oc.SaveChanges();

                var request = new AucCdsmOpenUiRequestDto { VisitProcedureId = order.VisitProcedureUid.ToString() };
                var opened = scope.GetService<IAucCdsmService>().OpenUiAsync(new ObjectContext(), request).Result;

                Assert.True(opened.IsSuccess, opened.GetFirstError());
                Assert.Null(opened.Result.Error);
                PersiviaCdsmSession session = cdsm.Sessions[opened.Result.SessionUUId];
                Assert.Equal(cdsm.BaseUrl + "ui/auc?token=" + session.Token, opened.Result.UrlWithQueryParams);
                Assert.Equal(visit.VisitUid.ToString(), opened.Result.CustomerUUId);
                Assert.Equal("70551", (string)session.Request.Element("cpt"));
                Assert.Equal("Hart", (string)session.Request.Element("patient_lastname"));
                Assert.Equal("1980-03-07", (string)session.Request.Element("patient_dob"));
                Assert.Equal("1234567893", (string)session.Request.Element("providerNPI"));

                partner.AdditionalOutboundXML = "<options userName=\"clinic\" password=\"wrong\" />";
                oc.SaveChanges();
                var refused = scope.GetService<IAucCdsmService>().OpenUiAsync(new ObjectContext(), request).Result;
                Assert.True(refused.IsFailure);
                Assert.Single(cdsm.Sessions);
            }
        }
        [Fact]
        public void AProviderThePartnerDoesNotLicenseIsRefusedTheAucCheck()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                ListIntegrationPartner partner = new ListIntegrationPartnerFactory(oc).CreateObject(SystemGuid.ListIntegrationPartnerPersiviaAucCdsmUid);
                partner.TestMode = true;
                partner.AdditionalOutboundXML = "<options userName=\"clinic\" password=\"s3cret\" />";
                Provider provider = new ProviderFactory(oc).CreateObject();
                provider.PersonUid = new PersonFactory(oc).CreateObject().PersonUid;
                oc.SaveChanges();

                var configuration = scope.GetService<IPersiviaCdsmConfiguration>();
                Assert.False(configuration.IsProviderLicensed(new ObjectContext(), provider.ProviderUid));
            }
        }
    }
}
