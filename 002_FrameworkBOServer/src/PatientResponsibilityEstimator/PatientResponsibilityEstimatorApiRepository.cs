/*
 * Talks to a remote estimator HTTP API: it opens sessions, fetches estimates as JSON, HTML or PDF,
 * and reads partner credentials from the database. Each call gets a shared HttpClient from
 * GetClient. GetClient builds that client once from a configured base URL and keeps it in the
 * cache under a fixed key. Requests use relative URIs and a bearer token supplied by the caller.
 * ValidateResponse turns any non-success status into a failed CommandResult, and exceptions raised
 * while sending or reading are returned as failures carrying the exception message. The three
 * typed estimate methods all go through GetEstimate and differ only in the path segment and
 * whether the body is read as text or bytes.
 */
using System;
using FrameworkBO.Server.Interfaces.PatientResponsibilityEstimator;
using AppService.Caching.InMemory;
using AppService.Core.Http;
using AppService.Core.Models.PatientResponsibilityEstimator.Partner;
using AppService.Frameworks.Validation;
using Newtonsoft.Json;
using Neo.Core;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using System.IO;
using System.Xml.Serialization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using cyviRix.FrameworkBO.Interfaces;

namespace FrameworkBO.Server.PatientResponsibilityEstimator
{
    public class PatientResponsibilityEstimatorApiRepository : IPatientResponsibilityEstimatorApiRepository
    {
        public const string IdentityHash = "9E5940BC-D2F3-4164-84C6-DB76F0AFCC35";
        /// <summary>
        /// GetClient stores and finds the single shared HttpClient under this key.
        /// </summary>
        public const string PatientResponsibilityEstimatorClientCacheKey = "PatientResponsibilityEstimatorApi.Client";
        /// <summary>
        /// ValidateResponse puts this prefix at the start of every HTTP failure message.
        /// </summary>
        private const string PatientResponsibilityEstimatorResponseError = "PatientResponsibilityEstimator Api Response Error.";

        private readonly IAppServerDbContext _appServerDbContext;
        private readonly IDralanoCache _dralanoCache;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IProductParameterRepository _productParameterRepository;
        
        public PatientResponsibilityEstimatorApiRepository(
            IAppServerDbContext appServerDbContext,
            IDralanoCache dralanoCache, 
            IHttpClientFactory httpClientFactory, 
            IProductParameterRepository productParameterRepository)
        {
            _appServerDbContext = appServerDbContext;
            _dralanoCache = dralanoCache;
            _httpClientFactory = httpClientFactory;
            _productParameterRepository = productParameterRepository;
        }

        /// <summary>
        ///     Creates a Session to the Patient Responsibility Estimator.
        /// </summary>
        public async System.Threading.Tasks.Task<CommandResult<PostSessionResponse>> PostSession(string accessToken, PostSessionRequest request)
        {
            // This runs outside the try block, so an invalid base URL throws to the caller instead
            // of returning a failed result.
            var client = GetClient();

            // The relative URI is resolved against the base URI that the cached client was
            // obtained for.
            var apiEndpointUri = new Uri($"api/sessions", UriKind.Relative);
            
            var jsonContent = JsonConvert.SerializeObject(request);
            var stringContent = new StringContent(jsonContent, Encoding.UTF8, "application/json");
            var httpRequestMessage = new HttpRequestMessage
            {
                RequestUri = apiEndpointUri,
                Method = HttpMethod.Post,
                Content = stringContent
            };
            
            // The token is set on this request, not on the shared client, so callers with
            // different tokens do not affect each other.
            httpRequestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

            try
            {
                // Disposing the response after the body is read releases the connection for other
                // calls on the shared client.
                using (HttpResponseMessage response = await client.SendAsync(httpRequestMessage))
                {
                    CommandResult validateResponse = ValidateResponse(response);
                    if (validateResponse.IsFailure)
                    {
                        // The failure keeps the status message from validation and carries a null
                        // result.
                        return validateResponse.Convert<PostSessionResponse>(null);
                    }
                   
                    // The body is read as text and deserialized from JSON into the session
                    // response.
                    return CommandResult.Success(JsonConvert.DeserializeObject<PostSessionResponse>(await response.Content.ReadAsStringAsync()));
                }
            }
            catch (Exception e)
            {
                // Any exception, including network and JSON errors, is reduced to its message.
                var errorMessage = e.Message;
                
                return CommandResult.Failure(errorMessage).Convert<PostSessionResponse>(null);
            }
        }

        public async System.Threading.Tasks.Task<CommandResult<GetEstimateJsonResponse>> GetEstimateJson(string accessToken, GetEstimateRequest request)
        {
            // The "json" segment is requested and the body is kept as text.
            var getEstimateResult = await GetEstimate(accessToken, request, "json", false);
            // If the shared call failed, its failure is returned unchanged as the JSON-typed
            // result.
            if (getEstimateResult.ConvertIfFailure(out CommandResult<GetEstimateJsonResponse> failureResult))
            {
                return failureResult;
            }

            var getEstimateJsonResponse = new GetEstimateJsonResponse
            {
                Json = getEstimateResult.Result.StringValue
            };

            // An implicit conversion wraps the plain response into the CommandResult return type.
            return getEstimateJsonResponse;
        }

        public async System.Threading.Tasks.Task<CommandResult<GetEstimateHtmlResponse>> GetEstimateHtml(string accessToken, GetEstimateRequest request)
        {
            // The "html" segment is requested and the body is kept as text.
            var getEstimateResult = await GetEstimate(accessToken, request, "html", false);
            if (getEstimateResult.ConvertIfFailure(out CommandResult<GetEstimateHtmlResponse> failureResult))
            {
                return failureResult;
            }

            var getEstimateHtmlResponse = new GetEstimateHtmlResponse
            {
                Html = getEstimateResult.Result.StringValue
            };

            return getEstimateHtmlResponse;
        }

        public async System.Threading.Tasks.Task<CommandResult<GetEstimatePdfResponse>> GetEstimatePdf(string accessToken, GetEstimateRequest request)
        {
            // The PDF body is binary, so it is read as bytes instead of a string.
            var getEstimateResult = await GetEstimate(accessToken, request, "pdf", true);
            if (getEstimateResult.ConvertIfFailure(out CommandResult<GetEstimatePdfResponse> failureResult))
            {
                return failureResult;
            }

            var getEstimateHtmlResponse = new GetEstimatePdfResponse
            {
                Pdf = getEstimateResult.Result.ByteArrayValue
            };

            return getEstimateHtmlResponse;
        }

        /// <summary>
        /// The base of the three estimate variants. For example, session token "abc" with type
        /// "pdf" requests api/sessions/abc/estimate/pdf.
        /// </summary>
        public async System.Threading.Tasks.Task<CommandResult<GetEstimateResponse>> GetEstimate(string accessToken, GetEstimateRequest request, string type, bool getAsByteArray)
        {
            var client = GetClient();

            var apiEndpointUri = new Uri($"api/sessions/{request.SessionToken}/estimate/{type}", UriKind.Relative);

            var httpRequestMessage = new HttpRequestMessage
            {
                RequestUri = apiEndpointUri,
                Method = HttpMethod.Get,
            };
            
            // The bearer token is set per request, just as in PostSession.
            httpRequestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

            try
            {
                using (HttpResponseMessage response = await client.SendAsync(httpRequestMessage))
                {
                    CommandResult validateResponse = ValidateResponse(response);
                    if (validateResponse.IsFailure)
                    {
                        return validateResponse.Convert<GetEstimateResponse>(null);
                    }

                    HttpContent responseContent = response.Content;
                    var getEstimateResponse = new GetEstimateResponse();
                    
                    // Only one of ByteArrayValue or StringValue is filled; the other keeps its
                    // default value.
                    if (getAsByteArray)
                    {
                        getEstimateResponse.ByteArrayValue = await ConvertContentToByteAray(responseContent);
                    }
                    else
                    {
                        getEstimateResponse.StringValue = await responseContent.ReadAsStringAsync();
                    }
                    
                    return CommandResult.Success(getEstimateResponse);
                }
            }
            catch (Exception e)
            {
                var errorMessage = e.Message;
                
                // Send, read and validation errors all come back as a failed result instead of an
                // exception.
                return CommandResult.Failure(errorMessage).Convert<GetEstimateResponse>(null);
            }
        }



        /// <summary>
        /// Sizes the buffer from the stream's Length and fills it with one ReadAsync call.
        /// </summary>
        public async System.Threading.Tasks.Task<byte[]> ConvertContentToByteAray(HttpContent httpContent)
        {
            Stream stream = await httpContent.ReadAsStreamAsync();
            var byteArray = new byte[stream.Length];
            await stream.ReadAsync(byteArray, 0, byteArray.Length);
            return byteArray;
        }

        public HttpClient GetClient()
        {
            // A cache miss returns null, which triggers building the client.
            var client = _dralanoCache.Get<HttpClient>(PatientResponsibilityEstimatorClientCacheKey);
            if (client == null)
            {
                client = CreatePatientResponsibilityEstimatorClient();
                // The forever policy keeps the client cached with no expiry, so later calls reuse
                // the same instance.
                _dralanoCache.Add(PatientResponsibilityEstimatorClientCacheKey, client, DralanoCache.GetForeverDisposableCachePolicy());
            }

            return client;
        }

        public HttpClient CreatePatientResponsibilityEstimatorClient()
        {
            // The base URL comes from the product parameter with this name.
            var patientResponsibilityEstimatorApiBaseUrl = _productParameterRepository.ReadByName("PatientResponsibilityEstimatorApi.BaseUrl").StringValue;
            // The URL must be absolute. Otherwise this throws, and since the throw happens before
            // the callers' try blocks, it reaches their callers.
            if (!Uri.TryCreate(patientResponsibilityEstimatorApiBaseUrl, UriKind.Absolute, out Uri baseUri))
            {
                throw new Exception("Invalid PatientResponsibilityEstimatorApi.BaseUrl");
            }
           
            // The client comes from the factory's static instance for this base URI; it is not
            // created here.
            var httpClient = _httpClientFactory.GetStaticInstance(baseUri);

            return httpClient;
        }
        
        /// <summary>
        /// Loads the integration partner by its system uid and deserializes its
        /// AdditionalOutboundXML into the credentials type. It returns null when the partner is
        /// missing, inactive, or has blank XML.
        /// </summary>
        public EmedixPRECredentials GetEmedixPRECredentials()
        {
            using (var objectContext = _appServerDbContext.DBContext.GetObjectContext("GetEmedixPRECredentials"))
            {
                var emedixPREPartner = new ListIntegrationPartnerFactory(objectContext).FindObject(SystemGuid.ListIntegrationPartnerEmedixPREUid);

                if (emedixPREPartner != null && !emedixPREPartner.Inactive && !string.IsNullOrWhiteSpace(emedixPREPartner.AdditionalOutboundXML))
                {
                    using (StringReader reader = new StringReader(emedixPREPartner.AdditionalOutboundXML))
                    {
                        var serializer = new XmlSerializer(typeof(EmedixPRECredentials));
                        // Malformed XML makes Deserialize throw; nothing here catches that
                        // exception.
                        return (EmedixPRECredentials)serializer.Deserialize(reader);
                    }
                }
            }
            return null;
        }

        /// <summary>
        ///     Returns the Emedix Credentials. If it cant be determined ere, a Null will be returned
        /// </summary>
        public EmedixCredentials GetEmedixCredentials()
        {
            // A null from the partner lookup passes straight through as null.
            var emedixPRECredentials = GetEmedixPRECredentials();

            if (emedixPRECredentials != null)
            {
                // Copies only the username, password and TpId into the outward credentials object.
                return new EmedixCredentials
                {
                    Username = emedixPRECredentials.Username,
                    Password = emedixPRECredentials.Password,
                    TpId = emedixPRECredentials.TpId
                };
            }

            return null;
        }

        /// <summary>
        /// A non-success status becomes a failure that names the URL, numeric code and reason. For
        /// example, a 404 produces "... Code: '404'. Reason: 'Not Found'." Any success status gives
        /// a plain success.
        /// </summary>
        private CommandResult ValidateResponse(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                return CommandResult.Failure($"{PatientResponsibilityEstimatorResponseError} Url: '{response.RequestMessage.RequestUri}'. Code: '{(int) response.StatusCode}'. Reason: '{response.ReasonPhrase}'.");
            }

            return CommandResult.Success();
        }
    }
}
