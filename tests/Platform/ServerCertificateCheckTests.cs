/*
 * Checks the server's web port probe against a real HTTP listener. A one-shot handler on a free
 * loopback port answers 200 only for the web client's start page and records the Database header.
 * The first ValidateSSL call must therefore succeed and carry the connection's database name. A
 * second call, made after the listener stops, must fail and leave a ValidationError naming the
 * start page URL.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using FrameworkBO.Host;
using FrameworkBO.WebServices;
using Xunit;

namespace FrameworkBO.Tests.Platform
{
    /// <summary>The server's web port check: the web client's start page answers, or the check fails naming the URL.</summary>
    [Collection("Start")]
    public class ServerCertificateWebPortTests
    {
        [Fact]
        public void ThePortPassesWhenTheWebClientAnswersAndFailsNamingTheUrlWhenNothingListens()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var web = new HttpListener())
            {
                // Binding port 0 lets the OS pick a free port; the probe is stopped at once so the
                // HttpListener can claim that port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                web.Prefixes.Add("http://127.0.0.1:" + port + "/Html/PrmWeb/");
                web.Start();
                string database = null;
                Task serving = Task.Run(() =>
                {
                    HttpListenerContext call = web.GetContext();
                    database = call.Request.Headers["Database"];
                    call.Response.StatusCode = call.Request.Url.AbsolutePath == "/Html/PrmWeb/index.html" ? 200 : 404;
                    call.Response.Close();
                });

                bool reachable = Certificate.ValidateSSL(log4net.LogManager.GetLogger("test"), false, "127.0.0.1", port, server.RuntimeContext.DBConnection);
                // The wait is bounded so a missed request cannot hang the test, and the recorded
                // header is compared only after the handler has had its chance to run.
                serving.Wait(5000);
                web.Stop();
                bool closed = Certificate.ValidateSSL(log4net.LogManager.GetLogger("test"), false, "127.0.0.1", port, server.RuntimeContext.DBConnection);

                Assert.True(reachable);
                Assert.Equal(server.RuntimeContext.DBConnection.Database, database);
                Assert.False(closed);
                Assert.Contains("http://127.0.0.1:" + port + "/Html/PrmWeb/index.html", Certificate.ValidationError);
            }
        }
    }
}
