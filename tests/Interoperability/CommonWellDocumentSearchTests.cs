using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using FrameworkBO.Host;
using FrameworkBO.WebServices.RestClients.CommonWell;
using FrameworkBO.WebServices.RestClients.CommonWell.JsonPatientResponseObjects;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Interoperability
{
    /// <summary>
    /// CommonWell document search: the repository loads the organization's certificate from the integration engine,
    /// signs its token with it, and its calls go through the engine to CommonWell (stand-in), which finds the current
    /// documents of the patient and hands back a document's content; a token signed with another key is refused.
    /// </summary>
    [Collection("Start")]
    public class CommonWellDocumentSearchTests
    {
        [Fact]
        public void ThePatientsDocumentsAreFoundAndRetrievedWithTheOrganizationsSignedToken()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                string location = hub.AddCommonWellDocument("urn:oid:1.2.3|MRN-1", "Discharge summary", "text/xml", Encoding.UTF8.GetBytes("<ClinicalDocument/>"));
                var repository = CommonWellPatientTests.Repository(server, hub, out X509Certificate2 certificate, trusted: false);
                var refused = repository.findDocuments("MRN-1");
                hub.TrustCommonWellCertificate(certificate);
                var found = repository.findDocuments("MRN-1");
                var none = repository.findDocuments("MRN-2");
                var content = repository.retrieveDocument(found.Response.Single().content.location);

                Assert.True(refused.Error);
                Assert.False(found.Error);
                DocumentReference document = found.Response.Single().content;
                Assert.Equal("Discharge summary", document.description);
                Assert.Equal(location, document.location);
                Assert.Empty(none.Response);
                Assert.Equal("<ClinicalDocument/>", Encoding.UTF8.GetString(content.Response));
            }
        }
    }
}
