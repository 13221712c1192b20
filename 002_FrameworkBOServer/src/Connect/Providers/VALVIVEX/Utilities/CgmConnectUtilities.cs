/*
 * Builds API URLs and performs GET, POST and DELETE requests through the injected HTTP client.
 * Each result is wrapped in a CgmConnectResponse. A missing root URL, or an exception thrown
 * during the request, is recorded as FailureMessage instead of being thrown. After a completed
 * request, what HttpResponseMessage holds decides the outcome shown in the response's Success
 * flag, which the API wrapper reads.
 */
using FrameworkBO.Server.Connect.Providers.VALVIVEX.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace FrameworkBO.Server.Connect.Providers.VALVIVEX.Utilities
{
    public class CgmConnectUtilities : IValvivexConnectUtilities
    {
        private readonly IValvivexConnectHttpClient _httpClient;

        public CgmConnectUtilities(IValvivexConnectHttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// When URL building fails, the result carries only a FailureMessage and no
        /// HttpResponseMessage. Callers that read HttpResponseMessage without checking Success can
        /// hit null.
        /// </summary>
        public async Task<CgmConnectResponse> GetAsync(string apiRootUrl, string versionTag, string token, string apiTag, Dictionary<string, string> parameters)
        {
            var result = new CgmConnectResponse();
            var buildResult = BuildUrl(apiRootUrl, versionTag, token, apiTag, parameters);
            if (!buildResult.Success)
            {
                result.FailureMessage = buildResult.FailureMessage;
                return result;
            }

            try
            {
                result.HttpResponseMessage = await _httpClient.GetAsync(buildResult.Url);
            }
            catch (Exception ex)
            {
                result.FailureMessage = "Failed in CgmConnectUtilities.GetAsync: " + ex.Message;
            }

            return result;
        }

        public async Task<CgmConnectResponse> PostAsync(string apiRootUrl, string versionTag, string token, string apiTag, object value)
        {
            var result = new CgmConnectResponse();
            // The value is serialized before the URL check and outside the try block. A
            // serialization exception therefore goes to the caller instead of into FailureMessage.
            string json = JsonConvert.SerializeObject(value);

            var buildResult = BuildUrl(apiRootUrl, versionTag, token, apiTag, null);
            if (!buildResult.Success)
            {
                result.FailureMessage = buildResult.FailureMessage;
                return result;
            }

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            try
            {
                result.HttpResponseMessage = await _httpClient.PostAsync(buildResult.Url, content);
            }
            catch (Exception ex)
            {
                result.FailureMessage = "Failed in CgmConnectUtilities.PostAsync: " + ex.Message;
            }

            return result;
        }

        public async Task<CgmConnectResponse> DeleteAsync(string apiRootUrl, string versionTag, string token, string apiTag)
        {
            var result = new CgmConnectResponse();
            var buildResult = BuildUrl(apiRootUrl, versionTag, token, apiTag, null);
            if (!buildResult.Success)
            {
                result.FailureMessage = buildResult.FailureMessage;
                return result;
            }

            try
            {
                result.HttpResponseMessage = await _httpClient.DeleteAsync(buildResult.Url);
            }
            catch (Exception ex)
            {
                result.FailureMessage = "Failed in CgmConnectUtilities.DeleteAsync: " + ex.Message;
            }

            return result;
        }


        /// <summary>
        /// Joins the parts in the order version, token, route. For example, version v3, token T and
        /// route Appointment/status give root/api/v3/T/Appointment/status, and an empty version or
        /// token drops that segment. A null or empty root is the only input rejected.
        /// </summary>
        public BuildUrlResponse BuildUrl(string apiRootUrl, string versionTag, string token, string apiTag, Dictionary<string, string> parameters)
        {
            var buildUrlResponse = new BuildUrlResponse();
            if (string.IsNullOrEmpty(apiRootUrl))
            {
                buildUrlResponse.FailureMessage = "Root URL not defined. Unable to build api url.";
                return buildUrlResponse;
            }

            string tagsWithToken = apiTag;

            if(!string.IsNullOrEmpty(token))
            {
                tagsWithToken = $"{token}/{tagsWithToken}";
            }
            if (!string.IsNullOrEmpty(versionTag))
            {
                tagsWithToken = $"{versionTag}/{tagsWithToken}";
            }

            var builder = new UriBuilder($"{apiRootUrl}/api/{tagsWithToken}");
            // Setting the port to -1 makes UriBuilder leave out the port when it is the scheme's
            // default, so the URL has no :443 or :80 in it.
            if (builder.Uri.IsDefaultPort)
            {
                builder.Port = -1;
            }

            // Starts from any query already parsed out of the route text. A parameter with the
            // same key replaces that value, and ToString URL-encodes the keys and values.
            var query = HttpUtility.ParseQueryString(builder.Query);

            if (parameters != null)
            {
                foreach (var param in parameters)
                {
                    query[param.Key] = param.Value;
                }
            }

            builder.Query = query.ToString();

            buildUrlResponse.Url = builder.ToString();
            return buildUrlResponse;
        }
    }
}
