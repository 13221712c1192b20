using System;
using System.IO;
using System.Text;
using cyviRix.FrameworkBO.WebServices.RestClients.PointClickCare;
using cyviRix.FrameworkBO.WebServices.RestClients.PointClickCare.DTO;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util;
using Neo.Core;
using Stubs.IntegrationHub;
using Stubs.PointClickCare;
using Xunit;

namespace FrameworkBO.Tests.Interoperability
{
    /// <summary>
    /// Sending a document to the skilled-nursing partner: with the client certificate from the integration engine, the
    /// repository takes a token, matches the patient and finds the facility's document category by name, then uploads
    /// the PDF to the matched patient; an unmatched patient or an unknown category stops it with the reason.
    /// </summary>
    [Collection("Start")]
    public class PointClickCareDocumentTests
    {
        [Fact]
        public void TheDocumentGoesToTheMatchedPatientUnderTheNamedCategory()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            using (var pcc = new PointClickCareStandIn().Start())
            {
                var context = new ObjectContext();
                TransmissionConfiguration tc = new TransmissionConfigurationFactory(context).CreateObject();
                tc.TransmissionType = "Certificate";
                tc.NorsaviaClientID = "mailbox-1";
                tc.DralanoVaultSyncURL = hub.Url;
                context.SaveChanges();
                // The certificate's password goes to the hub encrypted with StringCipher. The
                // PKCS#12 file itself is built with the same plain password.
                hub.AddCertificate("PointClickCare", NorsaviaCertificateTests.Pkcs12("CN=PointClickCare", "pcc-pw"), StringCipher.Encrypt("pcc-pw", "<hash-password>"));
                Guid org = Guid.NewGuid();
                pcc.AddClient("client-7", "s3cret");
                pcc.AddPatient(org.ToString(), "88412", "June", "Park", "1941-02-11");
                pcc.AddDocumentCategory("12", "Admission");
                pcc.AddDocumentCategory("12", "Clinical Notes");
                var certificates = new NorsaviaCertificateUtil(server.RuntimeContext.DBConnection);
                // The category is given in lower case. The document metadata still names the
                // stored "Clinical Notes" category, so the name lookup ignores case.
                var repository = new PointClickCareRepository("client-7", "s3cret", pcc.Url, org, "12", "clinical notes", certificates);
                byte[] pdf = Encoding.ASCII.GetBytes("%PDF-1.4 discharge summary");

                var posted = repository.postDocument(Patient("june", "Park"), Document(pdf));
                // Only the first name differs from the stored patient, which is enough to get No
                // Patient Match Found.
                var unmatched = repository.postDocument(Patient("Jane", "Park"), Document(pdf));
                var noCategory = new PointClickCareRepository("client-7", "s3cret", pcc.Url, org, "12", "Wound Care", certificates)
                    .postDocument(Patient("June", "Park"), Document(pdf));

                Assert.False(posted.hasError);
                // Assert.Single shows that the two failing calls uploaded nothing.
                var stored = Assert.Single(pcc.Documents);
                Assert.Equal(stored.DocumentId, posted.data.documentId);
                Assert.Equal("88412", stored.PatientId);
                // The stored file name is the metadata's documentName with .pdf appended.
                Assert.Equal("Discharge.pdf", stored.FileName);
                Assert.Equal(pdf, stored.Content);
                // The category matched by name is sent in the metadata as documentCategory 2.
                Assert.Contains("\"documentCategory\":2", stored.Metadata);
                Assert.Equal("No Patient Match Found", unmatched.errorDetails.errors[0].message);
                Assert.Equal("Document Category: Wound Care not found", noCategory.errorDetails.errors[0].message);
            }
        }

        static PCCPatientDto Patient(string first, string last)
        {
            return new PCCPatientDto { firstName = first, lastName = last, birthDate = "1941-02-11", facId = 12 };
        }

        /// <summary>
        /// Each call gets a fresh DTO around the same bytes. Only the attachment and the metadata's
        /// name and effective date are set.
        /// </summary>
        static PCCPostDocumentDto Document(byte[] pdf)
        {
            return new PCCPostDocumentDto
            {
                attachmentContent = pdf,
                documentMetaData = new PCCDocumentMetaData { documentName = "Discharge", effectiveDate = "2026-12-01" }
            };
        }
    }
}
