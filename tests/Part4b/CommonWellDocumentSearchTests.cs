using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util;
using FrameworkBO.WebServices.RestClients.CommonWell;
using FrameworkBO.WebServices.RestClients.CommonWell.JsonPatientResponseObjects;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Part4b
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
                var context = new ObjectContext();
                foreach (string type in new[] { "Certificate", "CommonWell" })
                {
                    TransmissionConfiguration tc = new TransmissionConfigurationFactory(context).CreateObject();
                    tc.TransmissionType = type;
                    tc.NorsaviaClientID = "mailbox-1";
                    tc.DralanoVaultSyncURL = hub.Url;
                }
                context.SaveChanges();
                byte[] pkcs12 = NorsaviaCertificateTests.Pkcs12("CN=CommonWell-TEST", "s3cret");
                hub.AddCertificate("CommonWell-TEST", pkcs12, StringCipher.Encrypt("s3cret", "<hash-password>"));
                string location = hub.AddCommonWellDocument("urn:oid:1.2.3|MRN-1", "Discharge summary", "text/xml", Encoding.UTF8.GetBytes("<ClinicalDocument/>"));

                var repository = new CommonWellRepository(server.RuntimeContext.DBConnection, true, "Dr. Ames", "Clinic", "1.2.3", "TREATMENT");
                var refused = repository.findDocuments("MRN-1");
                hub.TrustCommonWellCertificate(new X509Certificate2(pkcs12, "s3cret"));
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
