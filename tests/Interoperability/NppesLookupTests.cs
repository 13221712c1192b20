using System.IO;
using System.Linq;
using cyviRix.FrameworkBO.WebServices;
using cyviRix.FrameworkBO.WebServices.RestClients.NPPES.JsonObjects;
using cyviRix.FrameworkBO.WebServices.RestClients.NPPES.JsonResponseObjects;
using FrameworkBO.Host;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Interoperability
{
    /// <summary>
    /// Looking a provider up in the NPI registry: the search goes to the integration hub as a wrapped GET of the
    /// registry with its fields as query parameters, and the registry's answer comes back as it is.
    /// </summary>
    [Collection("Start")]
    public class NppesLookupTests
    {
        [Fact]
        public void TheRegistrySearchGoesThroughTheHubAndItsAnswerComesBack()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                // Two of the three providers share the last name Lopez and have first names
                // beginning with MAR; Ann Kim matches neither the name search nor the first number
                // search.
                hub.AddNppesProvider("1234567893", "Maria", "Lopez", "Family Medicine", "OH");
                hub.AddNppesProvider("1588667638", "Mark", "Lopez", "Cardiology", "IN");
                hub.AddNppesProvider("2198765432", "Ann", "Kim", "Pediatrics", "OH");
                var service = new NPPESService();

                // The assertions below expect both Lopez entries from this search, so the
                // lower-case last name and the MAR* prefix match Maria and Mark but not Ann.
                string body = service.SendNorsaviaRequest("https://npiregistry.test/api/", hub.Url, "Test", new Request { first_name = "MAR*", last_name = "lopez" });
                string byNumber = service.SendNorsaviaRequest("https://npiregistry.test/api/", hub.Url, "Test", new Request { number = "1588667638" });

                var found = JsonConvert.DeserializeObject<Response>(body);
                Assert.Equal(2, found.result_count);
                Assert.Equal(new long[] { 1234567893, 1588667638 }, found.results.Select(r => r.number));
                Assert.Equal("Cardiology", (string)JObject.Parse(byNumber)["results"][0]["taxonomies"][0]["desc"]);
                Assert.Equal(2198765432L, JsonConvert.DeserializeObject<Response>(service.SendNorsaviaRequest("https://npiregistry.test/api/", hub.Url, "Test", new Request { number = "2198765432" })).results.Single().number);
                var request = hub.Requests.First();
                Assert.Equal("NPPES", request.Service);
                Assert.Equal("GET", request.Method);
                // The registry address was passed with a trailing slash, but the hub records the
                // resource without it.
                Assert.Equal("https://npiregistry.test/api", request.Resource);
                // A Request with no search fields gets no results; the answer carries an Errors
                // object whose number is "04".
                Assert.Equal("04", JsonConvert.DeserializeObject<Response>(service.SendNorsaviaRequest("https://npiregistry.test/api/", hub.Url, "Test", new Request())).Errors.number);
            }
        }
    }
}
