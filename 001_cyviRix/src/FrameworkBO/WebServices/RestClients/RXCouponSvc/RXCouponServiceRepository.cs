/*
 * Client for the coupon service relay. Every call posts a RequestDTO as JSON to the single
 * configured base URL, and the action field alone picks the operation: an offer lookup for generic
 * coupons or Doceree, or a transaction confirmation for OptimizeRx, LDM or Doceree. Offer lookups
 * log failures and return an empty OfferDTO. Transaction calls let exceptions escape and report
 * success as a non-empty reply body. All calls block on the async HttpClient methods through
 * Result, and each request method writes environment and action into the caller's RequestDTO.
 */
using FrameworkBO.WebServices.RestClients.RXCouponSvc.DTO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Text;

namespace FrameworkBO.WebServices.RestClients.RXCouponSvc
{
    public class RXCouponServiceRepository : IRXCouponServiceRepository
    {
        /// <summary>
        /// Read on every call and set only through SetUrlAndEnvironment, so with the parameterless
        /// constructor SetUrlAndEnvironment must be called before any request.
        /// </summary>
        private string _baseUrl;
        private readonly HttpClient httpClient;
        private string _environment;
        public RXCouponServiceRepository()
        {
            // WebRequestHandler is the .NET Framework desktop handler, so this client uses that
            // HTTP stack.
            var requestHandler = new WebRequestHandler();
            httpClient = new HttpClient(requestHandler);
        }

        /// <summary>
        /// A repository already set to the partner's base URL and environment (as SetUrlAndEnvironment).
        /// </summary>
        public RXCouponServiceRepository(string baseurl, string environment) : this()
        {
            SetUrlAndEnvironment(baseurl, environment);
        }

        /// <summary>
        /// Can be called again to retarget the same instance and HttpClient, and later requests
        /// pick up the new values.
        /// </summary>
        public void SetUrlAndEnvironment(string baseurl, string environment)
        {
            _baseUrl = baseurl;
            _environment = environment;
        }

        /// <summary>
        /// The coupon service's transaction confirmation: OptimizeRxTransactionRequest.
        /// </summary>
        public bool TransactionRequest(RequestDTO transRequest)
        {
            // Delegates without change, so it has the same side effects and exception behaviour as
            // OptimizeRxTransactionRequest.
            return OptimizeRxTransactionRequest(transRequest);
        }

        public OfferDTO NorsaviaRequest(RequestDTO request)
        {
            OfferDTO offerDTO = new OfferDTO();
            // The caller's object is changed in place, so after the call it still carries this
            // action and environment.
            request.environment = _environment;
            request.action = "RXCouponGeneric";
            var requestJson = JsonConvert.SerializeObject(request);

            string url = _baseUrl;

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, url);
            httpRequest.Content = new StringContent(requestJson, Encoding.UTF8, "application/json");

            try
            {
                HttpResponseMessage result = httpClient.SendAsync(httpRequest).Result;

                // The status code is not checked: any reply with content, including an error body,
                // is handed to ParseOfferResponse.
                if(result.Content != null)
                {
                    HttpContent content = result.Content;

                    string data = content.ReadAsStringAsync().Result;
                    offerDTO = RXCouponServiceMappers.ParseOfferResponse(data);
                }
            }
            catch (Exception exception)
            {
                Logging.LogMessage(Logging.MyAppLogger, "Error making norsavia request: " + exception.Message);
                return offerDTO;
            }
            return offerDTO;
        }

        /// <summary>
        /// Same flow as NorsaviaRequest but with action "Doceree"; callers get an empty offer on
        /// any failure.
        /// </summary>
        public OfferDTO NorsaviaDocereeRequest(RequestDTO request)
        {
            OfferDTO offerDTO = new OfferDTO();
            request.environment = _environment;
            request.action = "Doceree";
            var requestJson = JsonConvert.SerializeObject(request);

            string url = _baseUrl;

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, url);
            httpRequest.Content = new StringContent(requestJson, Encoding.UTF8, "application/json");

            try
            {
                HttpResponseMessage result = httpClient.SendAsync(httpRequest).Result;

                if (result.Content != null)
                {
                    HttpContent content = result.Content;

                    string data = content.ReadAsStringAsync().Result;
                    offerDTO = RXCouponServiceMappers.ParseOfferResponse(data);
                }
            }
            catch (Exception exception)
            {
                Logging.LogMessage(Logging.MyAppLogger, "Error making norsavia request: " + exception.Message);
                return offerDTO;
            }
            return offerDTO;
        }

        public bool OptimizeRxTransactionRequest(RequestDTO transRequest)
        {
            transRequest.action = "OptimizeRXTransaction";
            transRequest.environment = _environment;
            string requestJson = JsonConvert.SerializeObject(transRequest);

            string url = _baseUrl;

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, url);
            httpRequest.Content = new StringContent(requestJson, Encoding.UTF8, "application/json");

            // There is no try/catch here, so a failed send reaches the caller as the
            // AggregateException thrown by Result.
            HttpResponseMessage response = httpClient.SendAsync(httpRequest).Result;

            HttpContent content = response.Content;

            string respstr = content.ReadAsStringAsync().Result;
            // Success means only that the body is non-empty; the status code is ignored, so a
            // non-empty error body also returns true.
            if (!string.IsNullOrEmpty(respstr))
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Same flow and success rule as OptimizeRxTransactionRequest, with action LDMTransaction.
        /// </summary>
        public bool LDMTransactionRequest(RequestDTO transRequest)
        {
            transRequest.action = "LDMTransaction";
            transRequest.environment = _environment;
            string requestJson = JsonConvert.SerializeObject(transRequest);

            string url = _baseUrl;

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, url);
            httpRequest.Content = new StringContent(requestJson, Encoding.UTF8, "application/json");

            HttpResponseMessage response = httpClient.SendAsync(httpRequest).Result;

            HttpContent content = response.Content;

            string respstr = content.ReadAsStringAsync().Result;
            if (!string.IsNullOrEmpty(respstr))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same flow and success rule as OptimizeRxTransactionRequest, with action
        /// DocereeTransaction.
        /// </summary>
        public bool DocereeTransactionRequest(RequestDTO transRequest)
        {
            transRequest.action = "DocereeTransaction";
            transRequest.environment = _environment;
            string requestJson = JsonConvert.SerializeObject(transRequest);

            string url = _baseUrl;

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, url);
            httpRequest.Content = new StringContent(requestJson, Encoding.UTF8, "application/json");

            HttpResponseMessage response = httpClient.SendAsync(httpRequest).Result;

            HttpContent content = response.Content;

            string respstr = content.ReadAsStringAsync().Result;
            if (!string.IsNullOrEmpty(respstr))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fetches a document by absolute URL with a GET on the shared client. A non-200 status
        /// returns null, while a send failure throws.
        /// </summary>
        public byte[] GetPDFByteArray(string offerPDFURL)
        {
            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, offerPDFURL);
            if (httpRequest != null)
            {
                HttpResponseMessage result = httpClient.SendAsync(httpRequest).Result;
                if(result.StatusCode == HttpStatusCode.OK)
                {
                    byte[] response = result.Content.ReadAsByteArrayAsync().Result;
                    return response;
                }
            }
            return null;
        }
    }
}
