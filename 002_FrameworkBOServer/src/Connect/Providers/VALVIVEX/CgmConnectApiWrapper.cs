/*
 * Wraps the remote connect service's HTTP API: it loads the connection settings once, gets a
 * session token, sends reference data and appointments, and reads back appointment status. Every
 * call goes through the shared utilities object, which builds the URL from the root URL, an
 * optional version segment, the token and a route, and then returns a response object instead of
 * throwing on network errors. Most operations get a token object with GetCgmAuthToken, make one
 * request with its Token, and dispose the token object before they look at the result.
 * GetAuthToken and GetLogout form the raw login/logout pair, and IsConnected uses that pair.
 */
using FrameworkBO.Server.Connect.Providers.VALVIVEX.Interfaces;
using FrameworkBO.Server.Connect.Providers.VALVIVEX.Models;
using FrameworkBO.Server.Connect.Providers.VALVIVEX.Utilities;
using cyviRix.FrameworkBO.Services.Connect.Interfaces;
using cyviRix.FrameworkBO.Services.Connect.Models;
using cyviRix.FrameworkBO.Services.Connect.Providers.CGM;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace FrameworkBO.Server.Connect.Providers.VALVIVEX
{
    /// <summary>
    /// Holds the settings in an instance field after the first load, so a single instance reuses
    /// one settings object for all later calls.
    /// </summary>
    public class CgmConnectApiWrapper : IValvivexConnectApiWrapper
    {
        private readonly IValvivexConnectUtilities _utils;
        private readonly ICgmConnectSettingsService _settingsService;

        /// <summary>
        /// Stays null until InitializeApiSettings runs. Methods that read ApiRootUrl directly need
        /// it to have run first.
        /// </summary>
        private CgmConnectApiSettings _apiSettings;

        public CgmConnectApiWrapper(ICgmConnectSettingsService settingsService, IValvivexConnectUtilities utils)
        {
            _settingsService = settingsService;
            _utils = utils;
        }

        /// <summary>
        /// Loads the settings lazily and only once. Later changes to the stored settings are not
        /// seen by this instance.
        /// </summary>
        public void InitializeApiSettings()
        {
            if (_apiSettings == null)
            {
                _apiSettings = _settingsService.GetSettings();
            }
        }

        /// <summary>
        /// Logs in and then logs straight out with the token it got, even if that token is empty.
        /// The logout result is ignored, so the answer depends only on whether login returned a
        /// non-empty token.
        /// </summary>
        public async Task<bool> IsConnected()
        {
            var authToken = await GetAuthToken();
            await GetLogout(authToken);
            return (string.IsNullOrEmpty(authToken) == false);
        }

        /// <summary>
        /// Sends CustomerID and Key as query parameters to the TokenAuth route, with no token
        /// segment and no version segment. Any failure, or any status other than 200, gives an
        /// empty string rather than an exception.
        /// </summary>
        public async Task<string> GetAuthToken()
        {
            InitializeApiSettings();
            var parameters = new Dictionary<string, string>
            {
                { "CustomerID", _apiSettings.CustomerInterfaceId },
                { "Key", _apiSettings.CustomerInterfaceIdSecurityKey }
            };

            var response = await _utils.GetAsync(_apiSettings.ApiRootUrl, null, null, "TokenAuth", parameters);

            if (response.Success && response.HttpResponseMessage.StatusCode == HttpStatusCode.OK)
            {
                string authToken = string.Empty;

                if (response.HttpResponseMessage.Content != null)
                {
                    authToken = await response.HttpResponseMessage.Content.ReadAsStringAsync();
                }

                // Removes every double quote from the body. A body that is a JSON string such as
                // "abc", quotes included, becomes abc.
                authToken = authToken.Replace("\"", "");
                return authToken;
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads _apiSettings without loading it, so GetAuthToken or InitializeApiSettings must
        /// have run on this instance first. Returns true only for a completed request with status
        /// 200.
        /// </summary>
        public async Task<bool> GetLogout(string token)
        {
            var response = await _utils.GetAsync(_apiSettings.ApiRootUrl, null, token, "Logout", null);
            return response.Success && response.HttpResponseMessage.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Gives the caller an already initialized token object that it must dispose. The object is
        /// built against this wrapper.
        /// </summary>
        public async Task<ValvivexAuthToken> GetCgmAuthToken()
        {
            var authToken = new ValvivexAuthToken();
            await authToken.InitializeAsync(this);
            return authToken;
        }

        /// <summary>
        /// The POST methods return only the utilities' Success flag. For the bulk call, the caller
        /// gets the whole response so it can read per-record results.
        /// </summary>
        public async Task<bool> PostAppointmentTypes(CgmAppointmentTypeTableItem[] appointmentTypes)
        {
            var authToken = await GetCgmAuthToken();
            var response = await _utils.PostAsync(_apiSettings.ApiRootUrl, null, authToken.Token, "AppointmentTypes", appointmentTypes);
            await authToken.DisposeAsync();
            return response.Success;
        }

        public async Task<bool> PostLocations(CgmLocationTableItem[] locations)
        {
            var authToken = await GetCgmAuthToken();
            var response = await _utils.PostAsync(_apiSettings.ApiRootUrl, null, authToken.Token, "Locations", locations);
            await authToken.DisposeAsync();
            return response.Success;
        }

        public async Task<bool> PostProviders(CgmProviderTableItem[] providers)
        {
            var authToken = await GetCgmAuthToken();
            var response = await _utils.PostAsync(_apiSettings.ApiRootUrl, null, authToken.Token, "Providers", providers);
            await authToken.DisposeAsync();
            return response.Success;
        }

        public async Task<bool> PostAppointment(CgmAppointmentRecord appointment)
        {
            var authToken = await GetCgmAuthToken();
            var response = await _utils.PostAsync(_apiSettings.ApiRootUrl, null, authToken.Token, "Appointment", appointment);
            await authToken.DisposeAsync();
            return response.Success;
        }

        public async Task<CgmConnectResponse> PostAppointmentBulk(CgmAppointmentRecord[] appointmentRecords)
        {
            var authToken = await GetCgmAuthToken();
            var response = await _utils.PostAsync(_apiSettings.ApiRootUrl, null, authToken.Token, "Appointment/bulk", appointmentRecords);
            await authToken.DisposeAsync();
            return response;
        }

        /// <summary>
        /// The flag goes into the query as withevents=False, because bool.ToString gives "False".
        /// The status code is not checked. Null is returned only when the request did not complete
        /// or when there is no content. Otherwise the body is deserialized as a single status.
        /// </summary>
        public async Task<ConnectAppointmentStatus> GetAppointmentStatus (string recordId)
        {
            var parameters = new Dictionary<string, string>
            {
                { "withevents", false.ToString() }
            };
            var authToken = await GetCgmAuthToken();
            var response = await _utils.GetAsync(_apiSettings.ApiRootUrl, null, authToken.Token, $"Appointment/{recordId}/status", parameters);
            await authToken.DisposeAsync();
            if (!response.Success || response.HttpResponseMessage.Content == null)
            {
                return null;
            }

            string body = await response.HttpResponseMessage.Content.ReadAsStringAsync();
            var result = JsonConvert.DeserializeObject<CgmAppointmentStatus>(body);
            return new ConnectAppointmentStatus
            {
                Confirmed = result.Confirmed,
                Canceled = result.Canceled,
                RawResponse = body
            };
        }
        /// <summary>
        /// Uses the v3 route. Any failure, including a bad record id or a duplicate id, discards
        /// everything and is passed on to the caller as an exception.
        /// </summary>
        public async Task<Dictionary<Guid, ConnectAppointmentStatus>> GetAppointmentStatusSinceLastCheck()
        {
            var returnStatusList = new Dictionary<Guid, ConnectAppointmentStatus>();
            try
            {
                var parameters = new Dictionary<string, string>();
                var authToken = await GetCgmAuthToken();
                // Uses an empty parameter set and the v3 version segment, so the URL has the form
                // root/api/v3/token/Appointment/status.
                var response = await _utils.GetAsync(_apiSettings.ApiRootUrl, "v3", authToken.Token, $"Appointment/status", parameters);
                await authToken.DisposeAsync();
                string body = await response.HttpResponseMessage.Content.ReadAsStringAsync();
                var result = JsonConvert.DeserializeObject<CgmAppointmentStatus[]>(body);
                foreach (var appointmentStatus in result)
                {
                    // Every entry gets the same RawResponse, which is the full array body and not
                    // just its own element.
                    var convertedAppointmentStatus = new ConnectAppointmentStatus
                    {
                        Confirmed = appointmentStatus.Confirmed,
                        Canceled = appointmentStatus.Canceled,
                        RawResponse = body
                    };
                    // Add throws on a duplicate record id, which the catch passes on to the
                    // caller.
                    returnStatusList.Add(Guid.Parse(appointmentStatus.RecordID), convertedAppointmentStatus);
                }
            }
            catch (Exception ex)
            {
                var test = ex.Message;
                throw;
            }
            return returnStatusList;
        }

        /// <summary>
        /// Returns the response body text when the delete request completes with content, whatever
        /// the status code. It returns null otherwise.
        /// </summary>
        public async Task<string> DeleteAppointment(string recordId)
        {
            var authToken = await GetCgmAuthToken();
            var response = await _utils.DeleteAsync(_apiSettings.ApiRootUrl, null, authToken.Token, $"Appointment/{recordId}");
            await authToken.DisposeAsync();
            if (!response.Success || response.HttpResponseMessage.Content == null)
            {
                return null;
            }
            return await response.HttpResponseMessage.Content.ReadAsStringAsync();
        }
    }
}
