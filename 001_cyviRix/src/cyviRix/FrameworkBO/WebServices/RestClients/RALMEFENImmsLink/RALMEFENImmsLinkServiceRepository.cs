/*
 * Sends an immunization history query inside a NorsaviaResource envelope and returns the parsed
 * reply. The constructor stores the envelope resource, target URL and environment name, and builds
 * one HttpClient for the instance's lifetime. NorsaviaRequest serializes the query to JSON, embeds
 * it as the envelope Body, serializes the envelope and posts it.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink.DTO;
using Newtonsoft.Json;
using RestClients.ActX.JsonObjects;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink
{
    public class RALMEFENImmsLinkServiceRepository
    {
        private string _baseUrl;
        private string _norsaviaURL;
        private string _environment;
        /// <summary>
        /// Shared by every NorsaviaRequest call on this instance.
        /// </summary>
        System.Net.Http.HttpClient httpClient;

        /// <summary>
        /// baseurl becomes the envelope's Resource, not the address posted to; norsaviaURL is the
        /// real target.
        /// </summary>
        public RALMEFENImmsLinkServiceRepository(string baseurl, string norsaviaURL, string environment)
        {
            var handler = new WebRequestHandler();
            httpClient = new System.Net.Http.HttpClient(handler);
            _baseUrl = baseurl;
            _norsaviaURL = norsaviaURL;
            _environment = environment;
        }

        public FindHistoryResponse NorsaviaRequest(FindImmzHistoryJSON fihr)
        {
            FindHistoryResponse ret = new FindHistoryResponse();
            // The query is JSON-encoded twice: once here, then again as a string field of the
            // envelope, so its quotes get escaped.
            string fincHistObj = JsonConvert.SerializeObject(fihr);
            string json = fincHistObj;
            var request = new HttpRequestMessage(HttpMethod.Post, _norsaviaURL);
            List<HeaderInfo> headers = new List<HeaderInfo>();
            // This header travels inside the envelope's Headers list; it is not set on the outer
            // HTTP message.
            headers.Add(new HeaderInfo { Key = "Content-Type", Value = "application/json" });
            NorsaviaResource cp = new NorsaviaResource
            {
                Body = json,
                Resource = _baseUrl,
                Method = "POST",
                Action = "FindHistory",
                Async = "true",
                Environment = _environment,
                Service = "RALMEFEN Immunization History",
                Headers = headers
            };

            var payload = JsonConvert.SerializeObject(cp);
            var content = new StringContent(payload, Encoding.UTF8, "application/json");
            // Clears the charset parameter so the outer Content-Type reads plain application/json.
            content.Headers.ContentType.CharSet = null;
            request.Content = content;

            // An empty URL throws before any send. This throw sits outside the try, so it is not
            // logged.
            if (_norsaviaURL == "")
                throw new Exception("No norsavia URL in RALMEFENImmzLink Partner");

            try
            {
                // A non-success status code is raised as an error before the body is parsed.
                var response = httpClient.SendAsync(request).Result;
                response.EnsureSuccessStatusCode();

                var responseContent = response.Content;
                var content1 = responseContent.ReadAsStringAsync().Result;
                // An empty body returns the blank FindHistoryResponse created above, with all its
                // fields null.
                if (!string.IsNullOrEmpty(content1))
                    ret = JsonConvert.DeserializeObject<FindHistoryResponse>(content1);
                return ret;
            }
            catch (Exception ex)
            {
                // Errors are logged and passed on to the caller.
                Framework.Util.Logging.LogMessage(Framework.Util.Logging.MyAppLogger, "Error making norsavia request: " + ex.Message);
                throw;

            }
        }
    }
}
