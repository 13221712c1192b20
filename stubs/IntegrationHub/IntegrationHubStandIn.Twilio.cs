// Twilio's message send behind the integration hub (see IntegrationHubStandIn.cs for the hub itself), as the product's
// SMSService posts it (service "TWILIO"): a POST of the form fields To, From and Body to the resource
// .../Accounts/{AccountSid}/Messages.json with Basic credentials ("sid:token", Base64). A send without both parts of
// the credentials, or without an account in its resource, is refused as Twilio refuses it (401, error 20003); any other
// is kept (TextMessages) and answered with the queued message (201) and its new sid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Stubs.IntegrationHub
{
    public partial class IntegrationHubStandIn
    {
        /// <summary>The text messages Twilio accepted (MessageId is the message's sid).</summary>
        public List<HubSentMessage> TextMessages { get; } = new List<HubSentMessage>();

        private int Twilio(HubRequest request, out string answer)
        {
            string authorization, account = request.Resource.Split('/').SkipWhile(p => p != "Accounts").Skip(1).FirstOrDefault();
            request.Headers.TryGetValue("Authorization", out authorization);
            string[] credentials = Encoding.ASCII.GetString(Convert.FromBase64String((authorization ?? string.Empty).Replace("Basic", string.Empty).Trim())).Split(':');
            if (credentials.Length != 2 || credentials.Any(string.IsNullOrEmpty) || string.IsNullOrEmpty(account))
            {
                answer = "{\"code\":20003,\"message\":\"Authenticate\",\"status\":401}";
                return 401;
            }
            var form = PlatformServices.LoopbackHttpServer.Form(Encoding.UTF8.GetBytes(request.Body ?? string.Empty));
            var message = new HubSentMessage { MessageId = "SM" + Guid.NewGuid().ToString("N"), From = form["From"], To = new List<string> { form["To"] }, Body = form["Body"] };
            TextMessages.Add(message);
            answer = "{\"sid\":" + Quote(message.MessageId) + ",\"account_sid\":" + Quote(account) + ",\"to\":" + Quote(message.To[0]) + ",\"from\":" + Quote(message.From)
                + ",\"body\":" + Quote(message.Body) + ",\"status\":\"queued\",\"num_segments\":\"1\",\"num_media\":\"0\",\"direction\":\"outbound-api\",\"api_version\":\"2010-04-01\""
                + ",\"date_created\":" + Quote(DateTime.UtcNow.ToString("r")) + ",\"uri\":" + Quote("/2010-04-01/Accounts/" + account + "/Messages/" + message.MessageId + ".json") + "}";
            return 201;
        }
    }
}
