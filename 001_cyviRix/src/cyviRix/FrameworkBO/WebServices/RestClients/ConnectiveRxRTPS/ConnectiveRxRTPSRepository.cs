/*
 * Posts requests to one relay URL inside a NorsaviaResource envelope and turns the replies into
 * status objects. The constructor builds an HttpClient and stores the relay URL and the
 * environment name that goes into every envelope. Both public calls go through SendNorsaviaRequest
 * and block on the result. They map HTTP 200 to IncomingLink, and any other status or an exception
 * to Pending. GetRTPSResponse writes into the public ResponseDTO field, so repeated calls on one
 * instance change and return the same object.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using cyviRix.FrameworkBO.WebServices.RestClients.ConnectiveRxRTPS.DTO;
using System.Collections.Generic;
using RestClients.ActX.JsonObjects;
using Newtonsoft.Json;
using AppService.Core.Models.Surescripts;
using AppService.Core.Models.Surescripts.RTPS;
using AppService.Core.Models.RXDisposition;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ConnectiveRxRTPS
{
    internal class ConnectiveRxRTPSRepository
    {
        private string _baseUrl;
        private string _norsaviaUrl;
        private string _environment;
        private HttpClient httpClient;
        /// <summary>
        /// Starts as Unknown and is shared by every GetRTPSResponse call. The failure paths set
        /// only Status and TransmitStatus, so copayAssistance and ResponseID keep the values from
        /// an earlier successful call.
        /// </summary>
        public ResponseDto ResponseDTO = new ResponseDto() { Status = StatusEnum.Unknown };
        public ConnectiveRxRTPSRepository(string baseurl, string norsaviaUrl,string environment)
        {
            var webRequestHandler = new WebRequestHandler();
            // configure ServerCertificateValidationCallback
            webRequestHandler.ServerCertificateValidationCallback = delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
            {
                // Accepts a server certificate only when there are no SSL policy errors, which
                // matches the default validation result.
                return sslPolicyErrors == SslPolicyErrors.None;
            };
            httpClient = new HttpClient(webRequestHandler);
            _baseUrl = baseurl;
            _norsaviaUrl = norsaviaUrl;
            _environment = environment;
        }
        public ResponseDto GetRTPSResponse(RTPSRequest request)
        {
            string responseContent = null;
            try
            {
                var response = SendNorsaviaRequest(request, "ConnectiveRx RTPS");
                // .Result blocks the calling thread until the whole body is read as a string.
                responseContent = response.Content.ReadAsStringAsync().Result;
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    ResponseDTO.Status = StatusEnum.IncomingLink;
                    ResponseDTO.copayAssistance = JsonConvert.DeserializeObject<CopayAssistance>(responseContent);
                    // If the body deserializes to null, this line throws. The catch below then
                    // reports Pending with the exception message.
                    ResponseDTO.ResponseID = ResponseDTO.copayAssistance.header.txId;
                    ResponseDTO.TransmitStatus = new TransmitStatusDto() { Status = StatusEnum.IncomingLink.ToString(), Response = "Processed", ResponseXml = (responseContent ?? string.Empty) };
                    return ResponseDTO;
                }
                else
                {
                    ResponseDTO.Status = StatusEnum.Pending;
                    // On a non-200 reply the body is still parsed to read responseMessageBrief. An
                    // empty body gives null, and the message ends after the colon.
                    var result = JsonConvert.DeserializeObject<CopayAssistance>(responseContent);
                    ResponseDTO.TransmitStatus = new TransmitStatusDto() { Status = StatusEnum.Pending.ToString(), Response = string.Format("An unexpected error has occurred: {0}", result != null ? result.responseMessageBrief : string.Empty), RequestError = ResponseDTO.Status.ToString(), ResponseXml = (response.Content != null ? responseContent : string.Empty) };
                    return ResponseDTO;
                }
            }
            catch (Exception ex)
            {
                // Reached for a blank relay URL, network failures, and JSON that won't parse.
                // responseContent holds whatever was read before the failure, or an empty string
                // if nothing was read.
                ResponseDTO.Status = StatusEnum.Pending;
                ResponseDTO.TransmitStatus = new TransmitStatusDto() { Status = ResponseDTO.Status.ToString(), Response = string.Format("Exception in Processing Request: {0}",ex.Message), ResponseXml = (responseContent ?? string.Empty) };
                return ResponseDTO;
            }
        }

        public RxDispositionResponseDto GetRxDispositionResponse(RxDispositionRequest request)
        {
            string responseContent = null;
            try
            {

                var response = SendNorsaviaRequest(request, "Rx Disposition");
                responseContent = response.Content.ReadAsStringAsync().Result;
                // The body is deserialized before the status check, so error bodies fill the same
                // DTO. An empty body yields null and throws on the next assignment, which lands in
                // the catch.
                var retVal = JsonConvert.DeserializeObject<RxDispositionResponseDto>(responseContent);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    retVal.Status = StatusEnum.IncomingLink;
                }
                else
                {
                    retVal.Status = StatusEnum.Pending;
                }
                return retVal;
            }
            catch (Exception)
            {
                RxDispositionResponseDto retVal = new RxDispositionResponseDto();
                retVal.Status = StatusEnum.Pending;
                // Set to "500" for every exception, whatever HTTP status was actually returned.
                retVal.statusCode = "500";
                return retVal;
            }
        }
        /// <summary>
        /// Serializes obj to a JSON string and stores it as the envelope's Body. The inner payload
        /// therefore travels as an escaped string inside the outer JSON. The whole envelope is then
        /// POSTed synchronously to the relay URL.
        /// </summary>
        public HttpResponseMessage SendNorsaviaRequest(Object obj, string service)
        {
            List<HeaderInfo> list = new List<HeaderInfo>();
            // Throws before any network call. Both callers catch this and return Pending.
            if (string.IsNullOrWhiteSpace(_norsaviaUrl))
            {
                throw new Exception("Invalid NorsaviaURL");
            }
            var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, _norsaviaUrl);
            List<HeaderInfo> Headerlist = new List<HeaderInfo>();
            // This header list goes inside the envelope for the relay to use. It is separate from
            // the HTTP request's own headers.
            Headerlist.Add(new HeaderInfo { Key = "Content-Type", Value = "application/json" });
            NorsaviaResource c1 = new NorsaviaResource
            {
                Body = JsonConvert.SerializeObject(obj),
                Resource = null,
                Method = "POST",
                Action = null,
                Async = "false",
                Service = service,
                Environment = _environment,
                Headers = Headerlist,
                QueryParams = null
            };
            var serializedObject = JsonConvert.SerializeObject(c1);
            var content = new StringContent(serializedObject, Encoding.UTF8, "application/json");
            // Removes the "; charset=utf-8" suffix, so the header reads exactly
            // "application/json". The body is still UTF-8 encoded.
            content.Headers.ContentType.CharSet = null;
            httpRequestMessage.Content = content;
            // Blocking on SendAsync wraps failures in AggregateException. Callers' catch blocks
            // therefore see that exception's message.
            var response = httpClient.SendAsync(httpRequestMessage).Result;
            return response;
        }
    }

}
