using System.IO;
using FrameworkBO.Host;
using FrameworkBO.Util;
using Xunit;

namespace FrameworkBO.Tests.Licensing
{
    /// <summary>The licence check of a database, as the server runs it: no licence key, no validation and no licences.</summary>
    [Collection("Start")]
    public class LicenseVerificationDatabaseTests
    {
        [Fact]
        public void ADatabaseWithoutALicenseKeyFailsValidationAndCountsNoLicenses()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var verification = new LicenseVerification();

                string problems = verification.ValidateDatabase(server.RuntimeContext.DBConnection, false);

                Assert.StartsWith("<nolicense />The License Key is missing from the database", problems);
                Assert.Equal(0, verification.GetLicenseCount(server.RuntimeContext.DBConnection, "EPA"));
            }
        }
    }
}
