using System;
using System.IO;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces.Util.PDPMP;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Part7
{
    /// <summary>
    /// Prescription-monitoring reports (IPDPMPService from the start's container) are behind the partner's licence check:
    /// a partner with its licence product is refused to a user whose licence lacks it, before anything is sent.
    /// </summary>
    [Collection("Start")]
    public class PdmpReportTests
    {
        static Visit MakeVisit(ObjectContext oc, string state)
        {
            ListServiceSite site = new ListServiceSiteFactory(oc).CreateObject();
            site.Address.State = state;
            Visit visit = new VisitFactory(oc).CreateObject();
            visit.PatientUid = new PatientFactory(oc).CreateObject().PatientUid;
            visit.ServiceSiteUid = site.ServiceSiteUid;
            return visit;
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
                var oc = new ObjectContext();
                var partner = new ListIntegrationPartnerFactory(oc).CreateObject(SystemGuid.ListIntegrationPartnerAppriussUid);
                partner.ProductCode = "PDMP";
                partner.AdditionalOutboundXML = "<apprissCredentials url=\"https://pdmp.invalid/\"><config><state abbreviation=\"MA\" name=\"Massachusetts\" /><userName>clinic</userName><password>s3cret</password></config></apprissCredentials>";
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
