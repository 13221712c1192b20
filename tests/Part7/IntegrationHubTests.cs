using System.Collections.Generic;
using System.Net;
using AppService.Core.Models.NotificationService;
using FrameworkBO.Util.Norsavia;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Part7
{
    /// <summary>
    /// The product's hub client (NorsaviaService) posting SendGrid calls, built as SendGridNorsaviaService
    /// builds them, to the integration hub's stand-in.
    /// </summary>
    public class IntegrationHubTests
    {
        private static RequestDto SendGrid(string method, string resource, string body)
        {
            return new RequestDto
            {
                Service = "SENDGRID", Method = method, Resource = resource, Body = body, Enviroment = "PROD", NorsaviaId = "N-1",
                Headers = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("Authorization", "Bearer key-1") }
            };
        }

        private static HttpStatusCode Send(IntegrationHubStandIn hub, RequestDto request, out string content)
        {
            var response = new NorsaviaService().SendNorsaviaMessage(request, hub.Url, "SENDGRID", true).Result;
            content = response.Content.ReadAsStringAsync().Result;
            return response.StatusCode;
        }

        [Fact]
        public void MailSendIsAcceptedAndKeptAsSent()
        {
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var mail = "{\"from\":{\"email\":\"clinic@example.org\"},\"subject\":\"Your statement\",\"personalizations\":[{\"to\":[{\"email\":\"pat@example.org\"}]}]}";
                string content;

                Assert.Equal(HttpStatusCode.Accepted, Send(hub, SendGrid("POST", "mail/send", mail), out content));

                var sent = Assert.Single(hub.SentMessages);
                Assert.Equal("clinic@example.org", sent.From);
                Assert.Equal(new[] { "pat@example.org" }, sent.To);
                Assert.Equal("Your statement", sent.Subject);
                Assert.Equal("Bearer key-1", hub.Requests[0].Headers["Authorization"]);
                Assert.Equal("N-1", hub.Requests[0].NorsaviaId);
            }
        }

        [Fact]
        public void GlobalSuppressionIsAddedReadAndRemoved()
        {
            using (var hub = new IntegrationHubStandIn().Start())
            {
                string content;
                Assert.Equal(HttpStatusCode.Created, Send(hub, SendGrid("POST", "asm/suppressions/global", "{\"recipient_emails\":[\"pat@example.org\"]}"), out content));
                Assert.Equal(HttpStatusCode.OK, Send(hub, SendGrid("GET", "suppression/unsubscribes", null), out content));
                Assert.Contains("\"email\":\"pat@example.org\"", content);
                Assert.Equal(HttpStatusCode.OK, Send(hub, SendGrid("GET", "asm/suppressions/global/pat@example.org", null), out content));
                Assert.Equal("{\"recipient_email\":\"pat@example.org\"}", content);

                Assert.Equal(HttpStatusCode.NoContent, Send(hub, SendGrid("DELETE", "asm/suppressions/global/pat@example.org", null), out content));
                Send(hub, SendGrid("GET", "asm/suppressions/global/pat@example.org", null), out content);
                Assert.Equal("{}", content);
                Assert.Empty(hub.SentMessages);
            }
        }
    }
}
