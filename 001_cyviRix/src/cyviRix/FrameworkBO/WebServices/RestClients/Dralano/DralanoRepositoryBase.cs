/*
 * Shared base for the service repositories. Its constructor gives each instance its own
 * HttpClient, sets a JSON Accept header, an API key header and the context's auth token, and takes
 * the base address from the context's URL.
 */
using System;
using System.Net.Http.Headers;
using cyviRix.Framework.Context;
using System.Net.Http;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Dralano
{
    public class DralanoRepositoryBase
    {
        protected HttpClient httpClient { get; set; }
        protected const string ApiKey = "YOUR_API_KEY";
        protected const string ServerApiVersion = "v1";

        public DralanoRepositoryBase(IClientRuntimeContext crt)
        {
            httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            httpClient.DefaultRequestHeaders.Add("ApiKey", ApiKey);
            httpClient.DefaultRequestHeaders.Add("Auth-Token", crt.MobileToken);
            httpClient.BaseAddress = new Uri(crt.MobileUrl.EndsWith("/") ? crt.MobileUrl : crt.MobileUrl + "/");
        }
    }
}
