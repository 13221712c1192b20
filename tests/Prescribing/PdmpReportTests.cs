using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces.Util.PDPMP;
using cyviRix.FrameworkBO.Services.Appriss;
using cyviRix.FrameworkBO.Services.LogiCoy;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.Pdmp;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// Prescription-monitoring reports (IPDPMPService from the start's container) are behind the partner's licence check:
    /// a partner with its licence product is refused to a user whose licence lacks it, before anything is sent. No licence
    /// is made; the reports begin behind the check, run as the service runs them once the user's licence holds the
    /// partner's product code, through the PDMP gateway's stand-in, which the partner's credentials point at.
    /// </summary>
    [Collection("Start")]
    public class PdmpReportTests
    {
        /// <summary>The partner's row (its licence product and credentials XML) and a visit at a site in that state, saved.</summary>
        static Visit MakeVisit(Guid partnerUid, string outboundXml, string state)
        {
            var oc = new ObjectContext();
            var partner = new ListIntegrationPartnerFactory(oc).CreateObject(partnerUid);
            partner.ProductCode = "PDMP";
            partner.AdditionalOutboundXML = outboundXml;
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
            oc.SaveChanges();
            return visit;
        }

        /// <summary>
        /// The partner as the service reads it for an unlicensed user (its check refuses), and the visit's records as
        /// the service reads them before it asks the partner for the report.
        /// </summary>
        static (PDPMPPartner Partner, PDPMPPartnerState State, Visit Visit) BehindTheCheck(AppServerCompositionRoot scope, Guid partnerUid, Guid visitUid)
        {
            var oc = new ObjectContext();
            using (var user = new PdmpUserWithoutLicence())
            {
                PDPMPPartner partner = scope.GetService<IPDPMPService>().GetPartners(oc, user).Single(p => p.ListIntegrationPartnerId == partnerUid);
                Assert.False(partner.IsLicensed);
                return (partner, Assert.Single(partner.Configurations), new VisitFactory(oc).FindObject(visitUid));
            }
        }

        [Fact]
        public void PdmpApprissReportForAVisitListsThePatientsDispensationsInTheState()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var gateway = new PdmpGateway())
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                gateway.RegisterLogin("MA", "clinic", "s3cret");
                gateway.AddDispensation("MA", "Ana", "Rivera", "1980-04-02", "Oxycodone HCl 5 mg tablet", "2026-04-20");
                gateway.AddDispensation("MA", "Bo", "Rivera", "1980-04-02", "Alprazolam 1 mg tablet", "2026-04-21");
                // the older single-login form, which the service migrates to one login per state
                Visit made = MakeVisit(SystemGuid.ListIntegrationPartnerAppriussUid, "<options baseUrl=\"" + gateway.BaseUrl + "pmp/report\" userName=\"clinic\" password=\"s3cret\"><state abbreviation=\"MA\" name=\"Massachusetts\" /></options>", "MA");

                var (partner, state, visit) = BehindTheCheck(scope, SystemGuid.ListIntegrationPartnerAppriussUid, made.VisitUid);
                var repository = scope.GetService<IApprissHealthRepositoryFactory>().Create(partner.Url, state.Username, state.Password, "PROD");
                PDPMPReport report = new ApprissHealthService(repository)
                    .GetReport(visit.ServiceSite, visit.Patient, visit.RenderingProvider, null, null, null, new List<string> { state.Abbreviation }).Result;

                Assert.True(report.IsSuccess, report.Error?.Message);
                Assert.NotEmpty(report.ReportID);
                Assert.Contains("Oxycodone HCl 5 mg tablet", report.Body);
                Assert.DoesNotContain("Alprazolam", report.Body);
                Assert.Contains("apprissCredentials", new ListIntegrationPartnerFactory(new ObjectContext()).FindObject(SystemGuid.ListIntegrationPartnerAppriussUid).AdditionalOutboundXML);
            }
        }

        [Fact]
        public void PdmpLogicoyReportWithAWrongLoginIsDenied()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var gateway = new PdmpGateway())
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                gateway.RegisterLogin("NH", "clinic", "right");
                Visit made = MakeVisit(SystemGuid.ListIntegrationPartnerLogicoyUid, "<options baseUrl=\"" + gateway.BaseUrl + "pmp/report\" userName=\"clinic\" password=\"wrong\"><state abbreviation=\"NH\" name=\"New Hampshire\" /></options>", "NH");

                var (partner, state, visit) = BehindTheCheck(scope, SystemGuid.ListIntegrationPartnerLogicoyUid, made.VisitUid);
                var repository = scope.GetService<ILogicoyRepositoryFactory>().Create(partner.Url, state.Username, state.Password, "PROD");
                PDPMPReport report = new LogicoyService(repository)
                    .GetReport(visit.ServiceSite, visit.Patient, visit.RenderingProvider, null, null, null, new List<string> { state.Abbreviation }).Result;

                Assert.False(report.IsSuccess);
                Assert.Equal("Error. Access denied.", report.Error.Message);
            }
        }

        // The older single-login form saved with an XML declaration ahead of its options: the migration still reads the
        // gateway's address and the login from the options.
        [Fact]
        public void PdmpLogicoyLoginAfterAnXmlDeclarationIsMigrated()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var gateway = new PdmpGateway())
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                Visit made = MakeVisit(SystemGuid.ListIntegrationPartnerLogicoyUid, "<?xml version=\"1.0\" encoding=\"utf-8\"?><options baseUrl=\"" + gateway.BaseUrl + "pmp/report\" userName=\"clinic\" password=\"s3cret\"><state abbreviation=\"NH\" name=\"New Hampshire\" /></options>", "NH");

                var (partner, state, _) = BehindTheCheck(scope, SystemGuid.ListIntegrationPartnerLogicoyUid, made.VisitUid);

                Assert.Equal(gateway.BaseUrl + "pmp/report", partner.Url);
                Assert.Equal("clinic", state.Username);
                Assert.Equal("s3cret", state.Password);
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
            {
                Visit visit = MakeVisit(SystemGuid.ListIntegrationPartnerAppriussUid, "<apprissCredentials url=\"https://pdmp.invalid/\"><config><state abbreviation=\"MA\" name=\"Massachusetts\" /><userName>clinic</userName><password>s3cret</password></config></apprissCredentials>", "MA");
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
