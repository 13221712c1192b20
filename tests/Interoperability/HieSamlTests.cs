using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util;
using Neo.Core;
using Stubs.CallarexHIE;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Interoperability
{
    /// <summary>
    /// Opening a patient in the health information exchange: the assertion is signed with the "CallarexHIE" certificate
    /// the integration engine hands out and posted to the exchange, which opens a session for the user and patient and
    /// answers with its viewer's address; an exchange that doesn't trust the certificate refuses, and no address comes back.
    /// </summary>
    [Collection("Start")]
    public class HieSamlTests
    {
        [Fact]
        public void TheSignedAssertionOpensTheExchangesViewerForThePatient()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            using (var hie = new CallarexHieStandIn().Start())
            using (var stranger = new CallarexHieStandIn().Start())
            {
                var context = new ObjectContext();
                TransmissionConfiguration tc = new TransmissionConfigurationFactory(context).CreateObject();
                tc.TransmissionType = "Certificate";
                tc.NorsaviaClientID = "mailbox-1";
                tc.DralanoVaultSyncURL = hub.Url;
                context.SaveChanges();
                byte[] pfx = NorsaviaCertificateTests.Pkcs12("CN=CallarexHIE", "hie-pw");
                hub.AddCertificate("CallarexHIE", pfx, StringCipher.Encrypt("hie-pw", "<hash-password>"));
                hie.Trust(new X509Certificate2(pfx, "hie-pw"));

                string viewer = CallarexHIE.GenerateSAMLResponse(server.RuntimeContext.DBConnection, Request(hie.Url));

                Assert.StartsWith(hie.Url.Replace("/saml", "/viewer?session="), viewer);
                var attributes = hie.Sessions[viewer.Substring(viewer.IndexOf("session=", StringComparison.Ordinal) + 8)];
                Assert.Equal("MRN-31", attributes["patientID"]);
                Assert.Equal("MR", attributes["patientIDType"]);
                Assert.Equal("jdoe", attributes["userName"]);
                Assert.Null(CallarexHIE.GenerateSAMLResponse(server.RuntimeContext.DBConnection, Request(stranger.Url)));
                Assert.Empty(stranger.Sessions);
            }
        }

        static CallarexObject Request(string url)
        {
            return new CallarexObject
            {
                URL = url, userName = "jdoe", loggedInUser = "Jane Doe", clientApplicationId = "prm", patientID = "MRN-31",
                patientIDType = "MR", assigningAuth = "clinic", localMachine = "ws-1", localIP = "127.0.0.1"
            };
        }
    }
}
