/*
 * Sends vaccine information requests to ConnectiveRx through a relay endpoint. GetVaccineResponse
 * serializes the eCareRequest with ConnectiveRxMappers and wraps it in a JSON NorsaviaResource
 * that names the real target. It posts that synchronously over the instance's HttpClient and
 * passes the body of a 200 reply to ConnectiveRxMappers.ParseResponse.
 */
using FrameworkBO.Util;
using FrameworkBO.WebServices.RestClients.ConnectiveRx.DTO;
using Newtonsoft.Json;
using RestClients.ActX.JsonObjects;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml.Serialization;

namespace FrameworkBO.WebServices.RestClients.ConnectiveRx
{
    public class ConnectiveRxRepository
    {
        private string _baseUrl;
        private string _norsaviaUrl;
        private string _environment;
        /// <summary>
        /// One HttpClient per repository instance, reused for every call it makes.
        /// </summary>
        private HttpClient httpClient;
        public ConnectiveRxRepository(string baseurl, string norsaviaUrl, string environment)
        {
            var requestHandler = new WebRequestHandler();
            httpClient = new HttpClient(requestHandler);
            _baseUrl = baseurl;
            _norsaviaUrl = norsaviaUrl;
            _environment = environment;
        }
        /// <summary>
        /// Sends the XML request base64-encoded inside a JSON envelope to the Norsavia URL, which
        /// forwards it to _baseUrl. Returns an empty string on an empty request, a non-200 status
        /// or any exception.
        /// </summary>
        public string GetVaccineResponse(eCareRequest requestDTO)
        {
            string xmlrequest = ConnectiveRxMappers.SerializeObjectToXml(requestDTO);
            if (!string.IsNullOrEmpty(xmlrequest))
            {
                string base64encodedRequest = Base64Tools.Base64Encode(xmlrequest);
                // This header list describes the inner XML body that the relay forwards, not the
                // outer JSON request.
                var headerList = new List<HeaderInfo>();
                headerList.Add(new HeaderInfo()
                {
                    Key = "Content-Type",
                    Value = "application/xml"
                });
                // Resource carries _baseUrl as the forwarding target, and Async is sent as the
                // string "true" rather than as a boolean.
                var norsaviaRequest = new NorsaviaResource()
                {
                    Body = base64encodedRequest,
                    Resource = _baseUrl,
                    Method = "POST",
                    Action = "VaccineInform",
                    Async = "true",
                    Environment = _environment,
                    Service = "ConnectiveRx",
                    Headers = headerList
                };
                try
                {
                    HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, _norsaviaUrl);
                    string requestJson = JsonConvert.SerializeObject(norsaviaRequest);
                    StringContent content = new StringContent(requestJson, System.Text.Encoding.UTF8, "application/json");
                    httpRequest.Content = content;
                    // Blocking on Result keeps the method synchronous, and any send or read
                    // failure lands in the catch and returns an empty string.
                    HttpResponseMessage result = httpClient.SendAsync(httpRequest).Result;
                    // Any other status skips parsing and falls through to the final empty return.
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        string str = result.Content.ReadAsStringAsync().Result;
                        string responseString = ConnectiveRxMappers.ParseResponse(str);
                        return responseString;
                    }
                }
                catch
                {
                    return "";
                }

            }
            return "";
        }

    }
}
