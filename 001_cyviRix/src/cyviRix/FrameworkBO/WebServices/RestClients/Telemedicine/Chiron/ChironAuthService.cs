/*
 * Calls the Chiron telemedicine service by wrapping each request in a NorsaviaResource envelope
 * and posting it as JSON to norsaviaUrl; it also builds signed single sign-on URLs. The
 * constructor stores the credentials and URLs and creates one HttpClient whose certificate
 * callback accepts a server only when there are no SSL policy errors. GetAccessToken blocks on the
 * HTTP call and returns a ChironResponse holding either the token or error details.
 * GenerateSSOLoginUrl makes no network call and works only from the stored password, username and
 * ssoUrl.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO;
using Newtonsoft.Json;
using RestClients.ActX.JsonObjects;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron
{
    /// <summary>
    /// Reaches the telemedicine service through an integration engine. Each call is a JSON envelope
    /// posted to norsaviaUrl, and the engine relays the headers and body.
    /// </summary>
    public class ChironAuthService
    {
        /// <summary>
        /// Created once in the constructor and reused by every GetAccessToken call on this
        /// instance.
        /// </summary>
        private HttpClient client;
        private string username;
        private string password;
        private string ssoUrl;
        private string norsaviaUrl;
        private string environment;

        public ChironAuthService(string username, string password, string ssoUrl, string norsaviaUrl, string environment)
        {
            WebRequestHandler wrh = new WebRequestHandler();
            wrh.ServerCertificateValidationCallback += (sender, certificate, chain, errors) =>
            {
                return errors == System.Net.Security.SslPolicyErrors.None;
            };

            this.client = new HttpClient(wrh);
            this.username = username;
            this.password = password;
            this.ssoUrl = ssoUrl;
            this.norsaviaUrl = norsaviaUrl;
            this.environment = environment;
        }

        /// <summary>
        /// The username and password go into a Basic Authorization header (base64 of
        /// "username:password" in ASCII), which the engine relays with the request; the grant type
        /// travels as the envelope body. The method does not throw: a non-success status or any
        /// caught exception sets hasError instead.
        /// </summary>
        public ChironResponse<AccessToken> GetAccessToken()
        {
            ChironResponse<AccessToken> response = new ChironResponse<AccessToken>();
            string resource = "/v1/oauth2/token";
            List<HeaderInfo> heads = new List<HeaderInfo>();

            string hashVal = string.Format("{0}:{1}", username, password);

            heads.Add(new HeaderInfo() { Key = "Content-Type", Value = "application/json" });
            heads.Add(new HeaderInfo() { Key = "Authorization", Value = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(hashVal)) });
            heads.Add(new HeaderInfo() { Key = "Accept", Value = "application/json" });

            var payload = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("grant_type", "client_credentials"),
            };

            // Newtonsoft serializes the KeyValuePair list as an array of objects with Key and
            // Value properties, not as a flat JSON object or a form-encoded body.
            var payloadStr = JsonConvert.SerializeObject(payload);

            NorsaviaResource norsaViaResource = new NorsaviaResource()
            {
                Body = payloadStr,
                Resource = resource,
                Method = "POST",
                Action = "AUTH",
                Async = "true",
                Environment = environment,
                Service = "Chiron",
                Headers = heads
            };

            try
            {
                HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, norsaviaUrl);

                var jsonString = JsonConvert.SerializeObject(norsaViaResource);
                var norsaViaPayload = new StringContent(jsonString, System.Text.Encoding.UTF8, "application/json");

                httpRequestMessage.Content = norsaViaPayload;
                // Result blocks the calling thread, first until the response arrives and then,
                // below, until the body has been read.
                var httpResponse = this.client.SendAsync(httpRequestMessage).Result;
                response.hasError = !httpResponse.IsSuccessStatusCode;
                string result = httpResponse.Content.ReadAsStringAsync().Result;
                if (httpResponse.IsSuccessStatusCode)
                {
                    response.data = JsonConvert.DeserializeObject<AccessToken>(result);
                }
                else
                {
                    // A failed status still has its body parsed, as ChironErrorDetails; a body
                    // that is not valid JSON throws and is handled by the catch below.
                    response.errorDetails = JsonConvert.DeserializeObject<ChironErrorDetails>(result);
                }
            }
            catch (Exception ex)
            {
                // Transport, timeout and parse failures all become a single error entry carrying
                // the exception message.
                response.hasError = true;
                response.errorDetails = SetErrorDetails(ex.Message);
            }

            return response;
        }

        /// <summary>
        /// Returns an empty string unless ssoUrl, the user id, username and password are all
        /// non-empty and the computed token is non-empty. The timestamp is in UTC with
        /// milliseconds, and because UtcNow has Kind Utc, the K specifier appends "Z". The same
        /// timestamp string is passed to ComputeSha256Hash and placed in the query.
        /// </summary>
        public string GenerateSSOLoginUrl(string user_Id)
        {
            string ssoLoginUrl = string.Empty;

            if (!string.IsNullOrEmpty(ssoUrl) &&
                !string.IsNullOrEmpty(user_Id) &&
                !string.IsNullOrEmpty(username) &&
                !string.IsNullOrEmpty(password))
            {
                string timeStamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffK");
                var ssoToken = ChironSecurity.ComputeSha256Hash(password, user_Id, timeStamp);

                if (!string.IsNullOrEmpty(ssoToken))
                {
                    // The caller's id is sent as user_uuid and the stored username as client_uuid.
                    ssoLoginUrl = ssoUrl + String.Format("/?user_uuid={0}&client_uuid={1}&timestamp={2}&sso_token={3}", user_Id, username, timeStamp, ssoToken);
                }
            }

            return ssoLoginUrl;
        }

        /// <summary>
        /// Wraps a plain message in the same ChironErrorDetails shape that an error response body
        /// deserializes into, so callers read both kinds of failure the same way.
        /// </summary>
        private ChironErrorDetails SetErrorDetails(string errMsg)
        {
            ChironErrorDetail innerErrorDetail = new ChironErrorDetail();
            ChironErrorDetails errorDetails = new ChironErrorDetails();
            errorDetails.errors = new List<ChironErrorDetail>();
            innerErrorDetail.message = errMsg;
            errorDetails.errors.Add(innerErrorDetail);
            return errorDetails;
        }
    }
}
