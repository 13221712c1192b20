/*
 * Stores a freshly made certificate at the hub under a name, points a "Certificate" configuration
 * at the hub, and asks NorsaviaCertificateUtil for it by name. Pkcs12 builds the certificate by
 * running openssl twice in a temporary folder. CommonWellPatientTests reuses Pkcs12 for its
 * repository setup.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Interoperability
{
    /// <summary>
    /// Certificates from the integration engine: the request goes out through the Norsavia transmitter to the engine
    /// (stand-in) at the "Certificate" transmission's sync address, and the certificate comes back opened with the
    /// password its hash gives; a name the engine doesn't know fails.
    /// </summary>
    [Collection("Start")]
    public class NorsaviaCertificateTests
    {
        [Fact]
        public void TheEngineHandsOutTheNamedCertificateWithItsKey()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var context = new ObjectContext();
                TransmissionConfiguration tc = new TransmissionConfigurationFactory(context).CreateObject();
                tc.TransmissionType = "Certificate";
                tc.NorsaviaClientID = "mailbox-1";
                tc.DralanoVaultSyncURL = hub.Url;
                context.SaveChanges();
                // The hub receives the PKCS#12 bytes and their password encrypted with
                // StringCipher. HasPrivateKey being true shows the file was opened with the right
                // password.
                hub.AddCertificate("CommonWell-TEST", Pkcs12("CN=CommonWell-TEST", "s3cret"), StringCipher.Encrypt("s3cret", "<hash-password>"));

                var util = new NorsaviaCertificateUtil(server.RuntimeContext.DBConnection);
                X509Certificate2 certificate = util.GetCertificate("CommonWell-TEST");

                Assert.Equal("CN=CommonWell-TEST", certificate.Subject);
                Assert.True(certificate.HasPrivateKey);
                // Exactly one request reached the hub before the failing lookup, and its body
                // names the certificate in a contents element.
                Assert.Contains("<contents>CommonWell-TEST</contents>", hub.Requests.Single().Body);
                // An unknown name throws a plain Exception with exactly this message.
                Assert.Equal("Norsavia error: Error getting certificate.", Assert.Throws<Exception>(() => util.GetCertificate("CommonWell-PROD")).Message);
            }
        }

        /// <summary>A self-signed certificate with its key, as a password-protected PKCS#12 file (made with openssl).</summary>
        internal static byte[] Pkcs12(string subject, string password)
        {
            // Each call gets a unique folder named from a hyphen-free Guid, so concurrent calls
            // never share k.pem, c.pem or c.pfx. The finally block deletes the folder and its
            // contents even when openssl fails.
            string folder = Path.Combine(Path.GetTempPath(), "cert-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // Makes a self-signed RSA 2048 certificate valid for 30 days with an unencrypted
                // key (-nodes). The subject is passed after a leading slash, the form -subj takes.
                Run(folder, "req -x509 -newkey rsa:2048 -nodes -keyout k.pem -out c.pem -days 30 -subj /" + subject);
                // Packs key and certificate into c.pfx under the password, naming PBE-SHA1-3DES
                // and a sha1 MAC explicitly instead of openssl's defaults.
                Run(folder, "pkcs12 -export -in c.pem -inkey k.pem -out c.pfx -passout pass:" + password + " -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
                return File.ReadAllBytes(Path.Combine(folder, "c.pfx"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        static void Run(string folder, string arguments)
        {
            var start = new ProcessStartInfo("openssl", arguments) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardError = true };
            using (var process = Process.Start(start))
            {
                // Standard error is drained before WaitForExit so a full pipe cannot stall openssl
                // while the test waits. Any nonzero exit code fails the test.
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
