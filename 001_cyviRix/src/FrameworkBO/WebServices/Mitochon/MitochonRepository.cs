/*
 * Posts partner requests through a single relay URL instead of calling the partner directly. Each
 * public method serializes its DTO, builds an inner header list that includes Basic credentials
 * from the constructor, wraps the JSON and headers in a NorsaviaResource envelope naming a
 * resource path, and POSTs the serialized envelope to the relay URL. The outgoing HTTP request
 * itself carries only Accept and Content-Type; authorization lives inside the envelope. Both calls
 * block until the response arrives. Results are the response body on HTTP 200, an empty string on
 * any other status, and "Call Failed" followed by the exception text when an exception is thrown.
 */
using FrameworkBO.WebServices.Mitochon.DTO;
using cyviRix.FrameworkBO.WebServices.RestClients.Mitochon.DTO;
using Neo.Core;
using Newtonsoft.Json;
using RestClients.ActX.JsonObjects;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace FrameworkBO.WebServices.Mitochon
{
    /// <summary>
    /// Sends partner requests wrapped in a NorsaviaResource envelope to one relay URL, with the
    /// partner's credentials carried inside the envelope.
    /// </summary>
    public class MitochonRepository
    {
        /// <summary>
        /// Created once in the constructor and reused by every call on this instance.
        /// </summary>
        private HttpClient httpClient;
        private string _username;
        private string _password;
        private string _norsaviaUrl;
        private string _environment;

        public MitochonRepository(string norsaviaUrl, string username, string password, string environment)
        {
            WebRequestHandler webRequestHandler = new WebRequestHandler();
            httpClient = new HttpClient(webRequestHandler);

            _username = username;
            _password = password;
            _norsaviaUrl = norsaviaUrl;
            _environment = environment;
        }

        /// <summary>
        /// Posts the eligibility DTO under the resource path /ehr/eligibility_dralano; see the
        /// overview for the return contract.
        /// </summary>
        public string EligibilityRequest(FrameworkBO.WebServices.Mitochon.DTO.ProviderInputDTO provInputDTO)
        {
            var json = JsonConvert.SerializeObject(provInputDTO);

            List<HeaderInfo> heads = new List<HeaderInfo>();
            heads.Add(new HeaderInfo() { Key = "Content-Type", Value = "application/json" });
            // Basic credentials are base64 of "username:password" in ASCII; for example, "a" and
            // "b" give "a:b", which encodes to "YTpi". Non-ASCII characters become '?' before
            // encoding.
            heads.Add(new HeaderInfo() { Key = "Authorization", Value = "Basic " + Convert.ToBase64String(
                Encoding.ASCII.GetBytes(string.Format("{0}:{1}", _username, _password))) });
            heads.Add(new HeaderInfo() { Key = "Accept", Value = "application/json" });

            // The relay reads Resource and Method to know which partner path and verb to use;
            // Async is sent as the text "true", not as a boolean.
            NorsaviaResource cr = new NorsaviaResource()
            {
                Body = json,
                Resource = "/ehr/eligibility_dralano",
                Method = "POST",
                Action = "Mitochon",
                Async = "true",
                Environment = _environment,
                Service = "Mitochon",
                Headers = heads
            };

            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, _norsaviaUrl);
                var crJson = JsonConvert.SerializeObject(cr);
                var httpContent = new StringContent(crJson, Encoding.UTF8, "application/json");
                // Clearing CharSet removes "; charset=utf-8" from the Content-Type header, so it
                // reads exactly application/json; the body is still UTF-8 encoded.
                httpContent.Headers.ContentType.CharSet = null;
                request.Content = httpContent;
                // An empty relay URL throws here, and the catch below turns that into a "Call
                // Failed" string rather than letting it reach the caller.
                if (_norsaviaUrl == "")
                {
                    throw new Exception("No norsavia URL in Mitochon Partner");
                }
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Blocking on Result means a network failure arrives as an AggregateException,
                // which the catch below also handles.
                var response = httpClient.SendAsync(request).Result;
                var of = response.Content;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = response.Content.ReadAsStringAsync().Result;
                    return result;

                }
                else
                {
                    // Any non-200 status, including other 2xx codes, returns an empty string, so
                    // callers cannot tell it from an OK response with an empty body.
                    return "";
                }
            }
            catch (Exception ex)
            {
                // The message is "Call Failed" with the exception text appended directly, with no
                // separator in between.
                return "Call Failed" + ex?.ToString();
            }
        }

        /// <summary>
        /// Same flow as EligibilityRequest; only the DTO type and the envelope's resource path
        /// /asynch_offer differ.
        /// </summary>
        public string AsynchOfferRequest(AsyncProviderInputDTO provInputDTO)
        {
            var json = JsonConvert.SerializeObject(provInputDTO);

            List<HeaderInfo> heads = new List<HeaderInfo>();
            heads.Add(new HeaderInfo() { Key = "Content-Type", Value = "application/json" });
            heads.Add(new HeaderInfo() { Key = "Authorization", Value = "Basic " + Convert.ToBase64String(
                Encoding.ASCII.GetBytes(string.Format("{0}:{1}", _username, _password))) });
            heads.Add(new HeaderInfo() { Key = "Accept", Value = "application/json" });

            NorsaviaResource cr = new NorsaviaResource()
            {
                Body = json,
                Resource = "/asynch_offer",
                Method = "POST",
                Action = "Mitochon",
                Async = "true",
                Environment = _environment,
                Service = "Mitochon",
                Headers = heads
            };

            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, _norsaviaUrl);
                var crJson = JsonConvert.SerializeObject(cr);
                var httpContent = new StringContent(crJson, Encoding.UTF8, "application/json");
                // Clearing CharSet gives the same bare application/json Content-Type header as in
                // EligibilityRequest.
                httpContent.Headers.ContentType.CharSet = null;
                request.Content = httpContent;
                if (_norsaviaUrl == "")
                {
                    throw new Exception("No norsavia URL in Mitochon Partner");
                }
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Blocks on the send exactly as EligibilityRequest does, with the same handling of
                // non-200 statuses and exceptions.
                var response = httpClient.SendAsync(request).Result;
                var of = response.Content;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = response.Content.ReadAsStringAsync().Result;
                    return result;

                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                return "Call Failed" + ex?.ToString();
            }
        }
    }
}
