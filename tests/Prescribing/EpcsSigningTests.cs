using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using cyviRix.Framework.Context;
using cyviRix.WebServices;
using FrameworkBO.Host;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// EPCS signing with a hardware token: the signer's PIN goes to the token through its PKCS#11 library (the eToken
    /// stand-in drives SoftHSM's, with a token made in the test's folder), and a PIN the token refuses stops the
    /// signing with the product's message.
    /// </summary>
    [Collection("Start")]
    public class EpcsSigningTests
    {
        [Fact]
        public void APinTheTokenRefusesStopsTheSigning()
        {
            // .ci/run names the token store and library; elsewhere the test makes its own store.
            string folder = null;
            if (Environment.GetEnvironmentVariable("SOFTHSM2_CONF") == null)
            {
                folder = Path.Combine(Path.GetTempPath(), "epcs-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(folder, "tokens"));
                File.WriteAllText(Path.Combine(folder, "softhsm2.conf"), "directories.tokendir = " + Path.Combine(folder, "tokens") + "\n");
                Environment.SetEnvironmentVariable("SOFTHSM2_CONF", Path.Combine(folder, "softhsm2.conf"));
            }
            if (Environment.GetEnvironmentVariable("ETOKEN_PKCS11_LIBRARY") == null)
                Environment.SetEnvironmentVariable("ETOKEN_PKCS11_LIBRARY", new[] { "/usr/lib/softhsm/libsofthsm2.so", "/usr/lib/x86_64-linux-gnu/softhsm/libsofthsm2.so", "/usr/lib/aarch64-linux-gnu/softhsm/libsofthsm2.so" }.First(File.Exists));
            var init = Process.Start(new ProcessStartInfo("softhsm2-util", "--init-token --free --label EPCS --so-pin 8765 --pin 4321") { UseShellExecute = false, RedirectStandardOutput = true });
            init.StandardOutput.ReadToEnd();
            init.WaitForExit();
            Assert.Equal(0, init.ExitCode);

            try
            {
                using (var server = ServerHost.Start(TextWriter.Null))
                {
                    var signer = new SafeNet(Guid.NewGuid(), "nurse", "CLINIC", Guid.NewGuid(), "Dr. Ames", "dr.ames", "ames@example.org", "pin");
                    signer.EnterPinCode("0000");
                    string dataHash, publicKey, errStatus;

                    string signature = signer.SignData(PRMServerContext.Current ?? new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false), "Rx 1: oxycodone 5 mg", out dataHash, out publicKey, out errStatus);

                    Assert.Null(signature);
                    Assert.Equal(SafeNet.IncorrectLoginMessage, errStatus);
                    Assert.Equal(string.Empty, publicKey);
                }
            }
            finally
            {
                if (folder != null)
                    Directory.Delete(folder, true);
            }
        }
    }
}
