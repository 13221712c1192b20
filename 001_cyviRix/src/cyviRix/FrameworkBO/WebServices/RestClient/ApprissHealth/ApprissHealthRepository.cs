/*
 * Sends one JSON POST to a configured URL with location, patient, provider and state data, and
 * returns the response body as text. The constructor stores the URL, the credentials and the
 * environment, and creates one HttpClient for each instance. NorsaviaRequest packs all of this
 * into a RequestDTO and blocks until the reply arrives.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth.DTO;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth
{
    public partial class ApprissHealthRepository
    {
        private string _baseUrl;
        private HttpClient httpClient;
        private string _username;
        private string _password;
        private string _environment;

        public ApprissHealthRepository(string baseurl, string username, string password, string environment)
        {
            var handler = new WebRequestHandler();
            httpClient = new HttpClient(handler);
            _baseUrl = baseurl;
            _username = username;
            _password = password;
            _environment = environment;
        }

        public string NorsaviaRequest(LocationDTO location, PatientDTO patient, ProviderDTO provider, StatesDTO states)
        {
            RequestDTO req = new RequestDTO();

            req.baseURL = _baseUrl;
            // Example: username "u" and password "p" give "u:p", which becomes "Basic dTpw". The
            // value is sent in the JSON body as base64Auth, not as a header. ASCII encoding turns
            // non-ASCII characters into question marks.
            req.base64Auth = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes($"{_username}:{_password}"));
            req.testOrProd = _environment;
            req.location = location;
            req.patient = patient;
            req.provider = provider;
            req.states = states;

            var json = JsonConvert.SerializeObject(req);
            var reqAsJson = JsonConvert.SerializeObject(req);

            var url = _baseUrl;

            var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            };

            // .Result blocks the calling thread. The status code is not examined, so the body of
            // an error reply is returned like any other.
            var response = httpClient.SendAsync(httpRequestMessage).Result;
            var content = response.Content;
            var myContent = content.ReadAsStringAsync().Result;

            return myContent;
        }
    }
}
