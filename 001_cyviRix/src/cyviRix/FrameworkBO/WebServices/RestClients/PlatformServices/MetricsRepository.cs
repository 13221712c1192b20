/*
 * Posts single metrics to a Salesforce export endpoint with a bearer token obtained from a token
 * endpoint by form post. On the first UploadMetric call, Initialize reads the client id, encrypted
 * secret, grant type and both URLs from product parameters, and decrypts the secret with the hash
 * field. It then stores the returned access token and the export URL in fields. Later calls reuse
 * that token and HttpClient until Dispose, and a call re-authenticates only while the stored token
 * is null or empty.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Util;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices
{
    public class MetricsRepository : IMetricsRepository, IDisposable
    {
        /// <summary>
        /// Key passed to StringCipher.Decrypt to recover the client secret stored in product
        /// parameters.
        /// </summary>
        private readonly string hash = "YOUR_CIPHER_PASSPHRASE";
        /// <summary>
        /// Created in Initialize and reused for every upload; it carries the bearer header set by
        /// UploadMetric and is released by Dispose.
        /// </summary>
        private HttpClient httpClient;

        private string metricsSalesforceExportUrl = string.Empty;
        private string metricsToken = string.Empty;

        /// <summary>
        /// Check if has exsiting token to continue to upload metrics
        /// if not call initialize to reach physician authenication API to get token firstly
        /// </summary>
        private bool IsInitialized
        {
            get
            {
                return !string.IsNullOrEmpty(metricsToken);
            }
        }


        /// <summary>
        /// Retrieve token from Physician authenication API Service   
        /// </summary>
        /// <param name="objectContext"></param>
        /// <returns></returns>
        private async Task Initialize(ObjectContext objectContext)
        {
            var clientId = ListProductParameter.GetParameterValue<string>(objectContext, "MetricsApi.ClientId");
            var clientSecret = StringCipher.Decrypt(ListProductParameter.GetParameterValue<string>(objectContext, "MetricsApi.ClientSecret"), hash);
            var grantType = ListProductParameter.GetParameterValue<string>(objectContext, "MetricsApi.GrantType");
            var tokenUrl = ListProductParameter.GetParameterValue<string>(objectContext, "MetricsApi.TokenUrl");
            metricsSalesforceExportUrl = ListProductParameter.GetParameterValue<string>(objectContext, "MetricsApi.SalesforceExportUrl");

            var body = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
            body.Add(new System.Collections.Generic.KeyValuePair<string, string>("client_id", clientId));
            body.Add(new System.Collections.Generic.KeyValuePair<string, string>("client_secret", clientSecret));
            body.Add(new System.Collections.Generic.KeyValuePair<string, string>("grant_type", grantType));

            FormUrlEncodedContent content = new FormUrlEncodedContent(body);
            httpClient = new HttpClient();

            try
            {
                var response = await httpClient.PostAsync(tokenUrl, content);
                string body2 = await response.Content.ReadAsStringAsync();
                TokenReponseDto tokenResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<TokenReponseDto>(body2);
                // If the response lacks access_token, the token stays null: this call then fails
                // at the token check in UploadMetric, and the next call runs Initialize again.
                metricsToken = tokenResponse.Access_token;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Export Metris to Salesforce
        /// </summary>
        /// <param name="metric"></param>
        /// <returns></returns>
        public async Task<CommandResult> UploadMetric(ObjectContext objectContext, MetricDto metric)
        {
            if (!IsInitialized)
            {
                // Initialize runs outside the try below, so a failed token request or parameter
                // read throws out of UploadMetric instead of becoming a CommandResult failure.
                await Initialize(objectContext);
            }

            if (string.IsNullOrEmpty(metricsToken))
            {
                return CommandResult.Failure("Token not found");
            }

            if (httpClient == null)
            {
                httpClient = new HttpClient();
            }
            // Set on every call because the header lives on the shared client's defaults and must
            // carry the current token.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", metricsToken);

            // The endpoint is sent a JSON array, so the single metric is wrapped in a one-element
            // list.
            System.Collections.Generic.List<MetricDto> metricList = new System.Collections.Generic.List<MetricDto>();
            metricList.Add(metric);
            StringContent content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(metricList), Encoding.UTF8, "application/json");

            try
            {
                // post metric to salesforce
                HttpResponseMessage response = await httpClient.PostAsync(metricsSalesforceExportUrl, content);
                string responseBody = await response.Content.ReadAsStringAsync();

                // A non-success status returns the raw response body as the failure message.
                return response.IsSuccessStatusCode ? CommandResult.Success() : CommandResult.Failure(responseBody);

            }
            catch (Exception ex)
            {
                // Exceptions from the post or the read, such as an unreachable URL, become a
                // failure carrying the exception message.
                return CommandResult.Failure(ex.Message);
            }
        }

        public void Dispose()
        {
            httpClient?.Dispose();
        }

    }
}
