using System;
using System.IO;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces.Util.PDPMP;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.Pdmp;
using Xunit;

namespace FrameworkBO.Tests.Part7
{
    /// <summary>
    /// Prescription-monitoring reports (IPDPMPService from the start's container) through the PDMP gateway's stand-in,
    /// which the partners' credentials point at. A partner without a licence product needs no user licence; one with a
    /// product is refused to a user whose licence lacks it.
    /// </summary>
    [Collection("Start")]
    public class PdmpReportTests
    {
        static Visit MakeVisit(ObjectContext oc, string state)
        {
            ListServiceSite site = new ListServiceSiteFactory(oc).CreateObject();
            site.Name = "Main Street Clinic";
            site.Address.State = state;
            Person person = new PersonFactory(oc).CreateObject();
            person.FirstName = "Ana";
            person.LastName = "Rivera";
            person.Birthdate = new DateTime(1980, 4, 2);
            Patient patient = new PatientFactory(oc).CreateObject(person.PersonUid);
            patient.PersonUid = person.PersonUid;
            Person doctor = new PersonFactory(oc).CreateObject();
            doctor.FirstName = "Greg";
            doctor.LastName = "House";
            Provider provider = new ProviderFactory(oc).CreateObject(doctor.PersonUid);
            provider.PersonUid = doctor.PersonUid;
            provider.NPI = "1234567893";
            provider.DEA = "AH1234563";
            Visit visit = new VisitFactory(oc).CreateObject();
            visit.PatientUid = patient.PatientUid;
            visit.RenderingProviderUid = provider.ProviderUid;
            visit.ServiceSiteUid = site.ServiceSiteUid;
            visit.VisitDate = new DateTime(2026, 5, 4);
            return visit;
        }

        [Fact]
        public void PdmpApprissReportForAVisitIsStoredWithItsId()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var gateway = new PdmpGateway())
            {
                gateway.RegisterLogin("MA", "clinic", "s3cret");
                gateway.AddDispensation("MA", "Ana", "Rivera", "1980-04-02", "Oxycodone HCl 5 mg tablet", "2026-04-20");
                gateway.AddDispensation("MA", "Bo", "Rivera", "1980-04-02", "Alprazolam 1 mg tablet", "2026-04-21");
                var oc = new ObjectContext();
                var partner = new ListIntegrationPartnerFactory(oc).CreateObject(SystemGuid.ListIntegrationPartnerAppriussUid);
                // the older single-login form, which the service migrates to one login per state
                partner.AdditionalOutboundXML = "<options baseUrl=\"" + gateway.Url + "\" userName=\"clinic\" password=\"s3cret\"><state abbreviation=\"MA\" name=\"Massachusetts\" /></options>";
                Visit visit = MakeVisit(oc, "MA");
                oc.SaveChanges();

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    PDPMPReport report = scope.GetService<IPDPMPService>()
                        .CreateReport(new ObjectContext(), new PdmpUserWithoutLicence(), Guid.Empty, Guid.Empty, Guid.Empty, visit.VisitUid, Guid.Empty).Result;

                    Assert.True(report.IsSuccess, report.Error?.Message);
                    Assert.Contains("Oxycodone HCl 5 mg tablet", report.Body);
                    Assert.DoesNotContain("Alprazolam", report.Body);
                    PDMPResponse stored = Assert.Single(new PDMPResponseFactory(new ObjectContext()).Find("VisitUid = {0}", visit.VisitUid).Cast<PDMPResponse>());
                    Assert.Equal(report.ReportID, stored.ReportID);
                    Assert.Equal("Appriss Health", stored.ServicedBy);
                    Assert.Contains("apprissCredentials", new ListIntegrationPartnerFactory(new ObjectContext()).FindObject(SystemGuid.ListIntegrationPartnerAppriussUid).AdditionalOutboundXML);
                }
            }
        }

        [Fact]
        public void PdmpInactiveApprissLeavesTheStateToLogicoyWhoseWrongLoginIsDenied()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var gateway = new PdmpGateway())
            {
                gateway.RegisterLogin("NH", "clinic", "right");
                var oc = new ObjectContext();
                var appriss = new ListIntegrationPartnerFactory(oc).CreateObject(SystemGuid.ListIntegrationPartnerAppriussUid);
                appriss.AdditionalOutboundXML = "<apprissCredentials url=\"" + gateway.Url + "\"><config><state abbreviation=\"NH\" name=\"New Hampshire\" /><userName>clinic</userName><password>right</password></config></apprissCredentials>";
                appriss.Inactive = true;
                var logicoy = new ListIntegrationPartnerFactory(oc).CreateObject(SystemGuid.ListIntegrationPartnerLogicoyUid);
                logicoy.AdditionalOutboundXML = "<options baseUrl=\"" + gateway.Url + "\" userName=\"clinic\" password=\"wrong\"><state abbreviation=\"NH\" name=\"New Hampshire\" /></options>";
                Visit visit = MakeVisit(oc, "NH");
                oc.SaveChanges();

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    PDPMPReport report = scope.GetService<IPDPMPService>()
                        .CreateReport(new ObjectContext(), new PdmpUserWithoutLicence(), Guid.Empty, Guid.Empty, Guid.Empty, visit.VisitUid, Guid.Empty).Result;

                    Assert.False(report.IsSuccess);
                    Assert.Equal("Error. Access denied.", report.Error.Message);
                    Assert.Empty(new PDMPResponseFactory(new ObjectContext()).Find("VisitUid = {0}", visit.VisitUid).Cast<PDMPResponse>());
                }
            }
        }

        /// <summary>A signed-in user whose settings document holds no licence (the server loads it with a stored procedure).</summary>
        sealed class PdmpUserWithoutLicence : CurrentUserBase
        {
            public override bool Init(Guid userUid, out string msg)
            {
                msg = null;
                return false;
            }
        }

        [Fact]
        public void PdmpPartnerWithALicenceProductIsRefusedToAnUnlicensedUser()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var gateway = new PdmpGateway())
            {
                gateway.RegisterLogin("MA", "clinic", "s3cret");
                var oc = new ObjectContext();
                var partner = new ListIntegrationPartnerFactory(oc).CreateObject(SystemGuid.ListIntegrationPartnerAppriussUid);
                partner.ProductCode = "PDMP";
                partner.AdditionalOutboundXML = "<apprissCredentials url=\"" + gateway.Url + "\"><config><state abbreviation=\"MA\" name=\"Massachusetts\" /><userName>clinic</userName><password>s3cret</password></config></apprissCredentials>";
                Visit visit = MakeVisit(oc, "MA");
                oc.SaveChanges();

                using (var scope = new AppServerCompositionRoot())
                using (var user = new PdmpUserWithoutLicence())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    PDPMPReport report = scope.GetService<IPDPMPService>()
                        .CreateReport(new ObjectContext(), user, Guid.Empty, Guid.Empty, Guid.Empty, visit.VisitUid, Guid.Empty).Result;

                    Assert.False(report.IsSuccess);
                    Assert.Equal("You do not have a license for partner: Appriss Health", report.Error.Message);
                    Assert.Empty(new PDMPResponseFactory(new ObjectContext()).Find("VisitUid = {0}", visit.VisitUid).Cast<PDMPResponse>());
                }
            }
        }
    }
}
