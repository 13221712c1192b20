/*
 * Tests the upload of the portal background image by putting a local HttpListener where the job
 * engine's Web API would be. The test picks a free port, registers a JobEngine app server two
 * ports below it, and sets the host's mobile API key and gateway id. A background task answers the
 * single request and records its method, path and body. UpdatePatientPortalBackground runs on the
 * test thread while that task listens.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ApplicationServer.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.PatientPortal;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.PatientPortal
{
    /// <summary>
    /// The portal's background image goes to the job engine's Web API (its app server's port + 2), named by the
    /// practice's client id, with the caller's token and the server's API key.
    /// </summary>
    [Collection("Start")]
    public class PortalBackgroundImageTests
    {
        [Fact]
        public void TheNewBackgroundGoesToTheJobEnginesWebApiAsTheClientsImage()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var webApi = new HttpListener())
            {
                // Binding to port 0 lets the OS choose a free port. The probe is stopped at once
                // so that HttpListener can take the port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                webApi.Prefixes.Add("http://127.0.0.1:" + port + "/");
                webApi.Start();
                server.RuntimeContext.MobileAPIKey = "api-key-9";
                server.RuntimeContext.MobileAPISettings = new MobileApiSettings { GatewayId = "clinic-77" };
                using (var oc = new ObjectContext())
                {
                    ListAppServer jobEngine = new ListAppServerFactory(oc).CreateObject();
                    jobEngine.Type = "JobEngine";
                    jobEngine.AppServerName = "127.0.0.1";
                    // Port minus 2, because the API is reached at the app server's port plus 2.
                    jobEngine.Port = port - 2;
                    oc.SaveChanges();
                }
                string method = null, query = null, body = null;
                // GetContext blocks until one request arrives, so it runs on another task while
                // the upload call below is made on this thread.
                Task serving = Task.Run(() =>
                {
                    HttpListenerContext call = webApi.GetContext();
                    method = call.Request.HttpMethod;
                    query = call.Request.Url.PathAndQuery;
                    using (var reader = new StreamReader(call.Request.InputStream)) body = reader.ReadToEnd();
                    call.Response.StatusCode = 200;
                    call.Response.Close();
                });

                bool updated = new PatientPortalUtilities().UpdatePatientPortalBackground(server.RuntimeContext.DBConnection, "token-1", new byte[] { 1, 2, 3 });
                // Waits up to five seconds for the request to be handled, so that method, query
                // and body are set before they are asserted.
                serving.Wait(5000);

                Assert.True(updated);
                Assert.Equal("PUT", method);
                Assert.Equal("/api/v1/portal-background/?Auth-Token=token-1&ApiKey=api-key-9", query);
                // The bytes 1, 2, 3 are AQID in Base64, and the gateway id is sent as ClientId.
                Assert.Equal("{\"ClientId\":\"clinic-77\",\"Base64Image\":\"AQID\"}", body);
            }
        }
    }
}
