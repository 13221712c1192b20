/*
 * Writes feature-switch product parameters through ListProductParameter and saves them. It then
 * reads the feature list from a VersionService built on a VersionRepository. Changing the switches
 * and reading again changes which feature names the list holds.
 */
using System.IO;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.MobileNeo;
using FrameworkBO.Server.Versions;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Platform
{
    /// <summary>
    /// The server's feature list: the database-driven features come from their switches (product parameters named
    /// after the feature), read through the version repository over the start's data store.
    /// </summary>
    [Collection("Start")]
    public class FeatureSwitchTests
    {
        [Fact]
        public void TheFeatureListCarriesTheSwitchedOnDatabaseFeatures()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                using (var oc = new ObjectContext())
                {
                    // Both of these switches are on, and together they give one combined feature
                    // name.
                    ListProductParameter.SetParameterValue(oc, "Surescripts_PatientMedicationBenefitCheck", true);
                    ListProductParameter.SetParameterValue(oc, "Surescripts_RepresentativeFormularyService", true);
                    // This switch is off, so its search feature must be absent from the list.
                    ListProductParameter.SetParameterValue(oc, "TerminologyApi_IMOCodeSearch", false);
                    oc.SaveChanges();
                }
                // Only the repository is supplied; the other two constructor arguments are null,
                // and the feature reads still work.
                var versions = new VersionService(null, new VersionRepository(new DBContextProvider()), null);

                var features = versions.GetFeatures().ToList();
                Assert.Contains("SurescriptsRFSPMBC", features);
                Assert.DoesNotContain("Terminology_IMOSearch", features);

                using (var oc = new ObjectContext())
                {
                    // Turning off one switch of the pair removes the combined feature, even though
                    // the other switch stays on.
                    ListProductParameter.SetParameterValue(oc, "Surescripts_RepresentativeFormularyService", false);
                    ListProductParameter.SetParameterValue(oc, "TerminologyApi_IMOCodeSearch", true);
                    oc.SaveChanges();
                }
                features = versions.GetFeatures().ToList();
                Assert.DoesNotContain("SurescriptsRFSPMBC", features);
                // The newly switched-on search feature is the last name in the list.
                Assert.Equal("Terminology_IMOSearch", features.Last());
            }
        }
    }
}
