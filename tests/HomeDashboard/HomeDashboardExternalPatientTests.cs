/*
 * Checks HdExternalPatientService against hospital rounds and saved filters. The service reads a
 * filter by its uid and parses the filter's Criteria XML for a service site, an external type and
 * an optional row limit. It returns the active rounds that match, sorted by patient name.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.FrameworkBO.HomeDashboard.ExternalPatients;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.HomeDashboard
{
    /// <summary>
    /// The home dashboard's external patients tile: the active hospital rounds that the saved filter's service
    /// sites and external types select, by patient name, capped by the filter's limit.
    /// </summary>
    [Collection("Start")]
    public class HomeDashboardExternalPatientTests
    {
        [Fact]
        public void TileListsTheActiveRoundsTheSavedFilterSelectsByPatientName()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                // Two service sites and one external type are used, so only the site and the
                // inactive flag separate the rounds.
                Guid hospital = Guid.NewGuid(), nursingHome = Guid.NewGuid(), inpatient = Guid.NewGuid();
                var context = new ObjectContext();
                // Of the four rounds, only Young and Baker should be listed: Cole is at the other
                // site, and Adams is inactive.
                foreach (var (name, site, inactive) in new[] { ("Young, Ann", hospital, false), ("Baker, Tom", hospital, false), ("Cole, Ida", nursingHome, false), ("Adams, Joe", hospital, true) })
                {
                    var round = context.CreateObject<ViewHospitalRound>();
                    round.PatientName = name;
                    round.ServiceSiteUid = site;
                    round.ExternalTypeUid = inpatient;
                    round.Inactive = inactive;
                }
                var filter = new ListFilterFactory(context).CreateObject();
                // Each Control element names a filter field and gives its uid in the Guid
                // attribute.
                filter.Criteria = "<Control Name='findServiceSite' Guid='" + hospital + "' /><Control Name='findExternalType' Guid='" + inpatient + "' />";
                var limited = new ListFilterFactory(context).CreateObject();
                // The limited filter repeats the same criteria and adds a LimitTo control with
                // Value 1, so one of the two matching rounds is returned.
                limited.Criteria = filter.Criteria + "<Control Name='LimitTo' Value='1' />";
                context.SaveChanges();

                var service = new HdExternalPatientService();
                var rounds = service.GetExternalPatients(new ObjectContext(), filter.FilterUid);

                // Young was created before Baker, yet Baker comes first, so the rounds are sorted
                // by name and not by insert order.
                Assert.Equal(new[] { "Baker, Tom", "Young, Ann" }, rounds.Select(r => r.PatientName));
                Assert.Single(service.GetExternalPatients(new ObjectContext(), limited.FilterUid));
                // A filter uid with no row gives an empty list rather than an error.
                Assert.Empty(service.GetExternalPatients(new ObjectContext(), Guid.NewGuid()));
            }
        }
    }
}
