/*
 * Sends a provider registry search by posting a JSON envelope to the Norsavia URL. The envelope
 * names the registry base URL, the GET method and the NPPES service, and carries the search fields
 * as query parameters. The constructor fixes the URLs, environment and criteria and builds one
 * HttpClient for the instance. NorsaviaRequest blocks on the send and on the read, then returns
 * the raw response text.
 */
using System.Collections.Generic;
using System.Net.Http;
using cyviRix.FrameworkBO.WebServices.RestClients;
using cyviRix.FrameworkBO.WebServices.RestClients.NPPES.JsonObjects;
using Newtonsoft.Json;
using RestClients.ActX.JsonObjects;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Text;

namespace cyviRix.FrameworkBO.WebServices.RestClients.NPPES
{
    public class NPPESRepository
    {
        private readonly string _baseUrl;
        private readonly string _norsaviaUrl;
        private readonly string _environment;
        private readonly HttpClient _httpClient;
        private readonly Request _search;

        public NPPESRepository(string baseurl, string norsaviaURL, string environment, Request search)
        {
            var handler = new WebRequestHandler
            {
                ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None
            };

            _httpClient = new HttpClient(handler);

            _baseUrl = baseurl;
            _norsaviaUrl = norsaviaURL;
            _environment = environment;
            _search = search;
        }

        public string NorsaviaRequest()
        {
            var jsonRequestMessage = new HttpRequestMessage(HttpMethod.Post, _norsaviaUrl);
            var headers = new List<HeaderInfo> { new HeaderInfo { Key = "Content-Type", Value = "application/json" } };
            // Every value travels as a string. For example, a limit of 10 becomes "10", and a null
            // name or number is serialized as null.
            var QueryParams = new List<HeaderInfo>
            {
                new HeaderInfo { Key = "number", Value = _search.number},
                new HeaderInfo { Key = "first_name", Value = _search.first_name},
                new HeaderInfo { Key = "last_name", Value = _search.last_name},
                new HeaderInfo { Key = "limit", Value = _search.limit.ToString()}
            };

            var norsaviaResource = new NorsaviaResource
            {
                Body = null,
                Resource = _baseUrl,
                Method = "GET",
                Action = "",
                Async = "false",
                Service = "NPPES",
                Environment = _environment,
                Headers = headers,
                QueryParams = QueryParams
            };

            var json = JsonConvert.SerializeObject(norsaviaResource);

            var jsonContent = new StringContent(json, Encoding.UTF8, "application/json");
            // StringContent adds charset=utf-8 to the media type, and clearing it leaves the
            // header as application/json alone.
            jsonContent.Headers.ContentType.CharSet = null; //don't send  ContentType.CharSet=utf-8

            jsonRequestMessage.Content = jsonContent;

            // Result blocks the calling thread until the response arrives, and a network failure
            // surfaces here as an AggregateException.
            var response = _httpClient.SendAsync(jsonRequestMessage).Result;

            //read the response
            var jsonResponse = response.Content;
            // The body is returned for any status code, error responses included, and reading it
            // also blocks.
            return jsonResponse.ReadAsStringAsync().Result;
        }
    }
}
