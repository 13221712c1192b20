/*
 * Opens a UI session with a remote service. It reads per-context settings, posts the caller's
 * launch request as JSON with Basic authentication, and turns the returned token into a response.
 * That response pairs the token with the caller's customer and session ids and a separately
 * configured iframe address. Missing settings, non-success statuses and unreadable bodies come
 * back as failed CommandResult values, not exceptions. The injected error handler builds the
 * failed result for bad statuses and logs deserialization errors. A null request is rejected by
 * the guard before anything else runs.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using AppService.Frameworks.Validation;
using Ardalis.GuardClauses;
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using cyviRix.FrameworkBO.Services.Persivia.Configuration;
using cyviRix.FrameworkBO.Util.HttpUtil;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models;
using Neo.Core;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Persivia.CareTrak
{
    /// <summary>
    /// Posts the CareTrak launch payload to the partner's auth endpoint (Basic credentials from the partner's settings) and
    /// answers its token with the configured iframe address, as the CDSM open-UI request does for AUC.
    /// </summary>
    public class PersiviaCareTrakOpenUiRestRequest : IPersiviaCareTrakRestRequest<PersiviaCareTrakUiJsonRequest, CdsmOpenUiResponse>
    {
        private readonly IApStaticHttpClientFactory _staticHttpClientFactory;
        private readonly IPersiviaCareTrakConfiguration _configuration;
        private readonly IPersiviaCdsmRestRequestErrorHandler<CdsmOpenUiResponse> _errorHandler;

        public PersiviaCareTrakOpenUiRestRequest(
            IPersiviaCdsmRestRequestErrorHandler<CdsmOpenUiResponse> errorHandler,
            IApStaticHttpClientFactory staticHttpClientFactory,
            IPersiviaCareTrakConfiguration configuration)
        {
            _errorHandler = errorHandler;
            _staticHttpClientFactory = staticHttpClientFactory;
            _configuration = configuration;
        }

        public async Task<CommandResult<CdsmOpenUiResponse>> ExecuteAsyncCareTrak(ObjectContext objectContext, PersiviaCareTrakUiJsonRequest request)
        {
            Guard.Against.Null(request, nameof(request));
            // Settings are read on every call for the given context, not cached in this object.
            var config = _configuration.CareTrakRequestConfiguration(objectContext);
            // Both settings are checked before any request is built, so blank or whitespace-only
            // values fail without a network call.
            if (string.IsNullOrWhiteSpace(config.Credentials))
            {
                return CommandResult.Failure<CdsmOpenUiResponse>("[CareTrak] Failed to Open UI - Credentials are not configured.");
            }
            if (string.IsNullOrWhiteSpace(config.Url))
            {
                return CommandResult.Failure<CdsmOpenUiResponse>("[CareTrak] Failed to Open UI - Request URL is not configured.");
            }

            var message = new HttpRequestMessage(HttpMethod.Post, config.Url)
            {
                Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json")
            };
            message.Headers.Add("Accept", "application/json");
            // The configured credential string is Base64-encoded as it stands, so it must already
            // be in the user:password form that Basic authentication expects. Any non-ASCII
            // characters would become question marks under ASCII encoding.
            message.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes(config.Credentials)));

            // The client comes from the injected static factory, so this method creates and
            // disposes no HttpClient of its own.
            var response = await _staticHttpClientFactory.GetHttpClient().SendAsync(message);
            if (!response.IsSuccessStatusCode)
            {
                return await _errorHandler.RequestFailedAsync(response, "CareTrak Open UI");
            }

            var content = await response.Content.ReadAsStringAsync();
            // Starting from null lets a malformed body, which is logged in the catch, and an empty
            // or "null" body, which deserializes to null, reach the same failure below. That
            // failure echoes the raw content.
            PersiviaCdsmOpenUiResult result = null;
            try
            {
                result = JsonConvert.DeserializeObject<PersiviaCdsmOpenUiResult>(content);
            }
            catch (JsonException ex)
            {
                _errorHandler.LogError("CareTrak OpenUi Response DeserializeObject Error", ex);
            }
            if (result == null)
            {
                return CommandResult.Failure<CdsmOpenUiResponse>($"CareTrak OpenUi Unable to Process Response => {content}");
            }

            // Customer and session ids are echoed from the request. Only the token comes from the
            // service, and the iframe address is read from configuration for the same context.
            return CommandResult.Success(new CdsmOpenUiResponse
            {
                CustomerUUId = request.CustomerUuId,
                SessionUUId = request.SessionUuId,
                Token = result.Token,
                Url = _configuration.GetIframConfiguation(objectContext)
            });
        }
    }
}
