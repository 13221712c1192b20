/*
 * Builds one request object from patient, provider, location and state data, stamps it with the
 * configured address, credentials and environment, and posts it as JSON to that same address. It
 * returns the response body as text. The four settings are fixed at construction and shared by
 * every call, and each instance reuses one HttpClient across its calls.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy.DTO;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy
{
    /// <summary>
    /// Posts one monitoring lookup to Logicoy (credentials as Basic auth inside the JSON body, as for
    /// Appriss Health) and returns the raw response body.
    /// </summary>
    public class LogicoyRepository : ILogicoyRepository
    {
        private readonly HttpClient httpClient = new HttpClient();
        private readonly string _baseUrl;
        private readonly string _username;
        private readonly string _password;
        private readonly string _environment;

        public LogicoyRepository(string baseurl, string username, string password, string environment)
        {
            _baseUrl = baseurl;
            _username = username;
            _password = password;
            _environment = environment;
        }

        public async Task<string> NorsaviaRequest(PatientDTO patient, ProviderDTO provider, LocationDTO location, StatesDTO states)
        {
            RequestDTO req = new RequestDTO(patient, provider, location, states);
            req.baseURL = _baseUrl;
            // The credentials go inside the serialized body, not in a header: user and password
            // are joined by a colon, ASCII-encoded and Base64-encoded, then prefixed with "Basic
            // ".
            req.base64Auth = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes($"{_username}:{_password}"));
            req.testOrProd = _environment;
            var content = new StringContent(JsonConvert.SerializeObject(req), Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync(_baseUrl, content);
            // The body is read whatever the status code, so an error response reaches the caller
            // as an ordinary string.
            return await response.Content.ReadAsStringAsync();
        }
    }
}
