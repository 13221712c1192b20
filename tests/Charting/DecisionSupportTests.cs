/*
 * Runs PatientEvaluationRequester against a DecisionSupportStandIn engine that records the
 * catalogs and evaluation batches it receives. Configure writes the engine's Url and a user name
 * and password into the product parameters and saves them; each test calls it before using the
 * requester. The publish tests send a catalog's rule ids, as strings or as objects, and read them
 * back with RetrieveCatalog. The evaluation test sends two patients for two catalogs and checks
 * the returned array and the single batch the engine received.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.D1_PESService;
using FrameworkBO.Host;
using FrameworkBO.Util.DiagnosisOne;
using Neo.Core;
using Stubs.DecisionSupport;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    /// <summary>
    /// Decision support through the engine's WCF service (its stand-in on 127.0.0.1, reached through the DiagnosisOne
    /// product parameters): catalogs are published and retrieved, and patients are evaluated a batch per catalog.
    /// </summary>
    [Collection("Start")]
    public class DecisionSupportRequesterTests
    {
        static void Configure(DecisionSupportStandIn engine)
        {
            // Each call opens, saves and disposes its own context, so the parameters are stored
            // before the requester reads them.
            using (var oc = new ObjectContext())
            {
                ListProductParameter.SetParameterValue(oc, SystemGuid.ProductParameterDiagnosisOneUrl, engine.Url);
                ListProductParameter.SetParameterValue(oc, SystemGuid.ProductParameterDiagnosisOneUserName, "practice");
                ListProductParameter.SetParameterValue(oc, SystemGuid.ProductParameterDiagnosisOnePassword, "secret");
                oc.SaveChanges();
            }
        }

        [Fact]
        public void APublishedCatalogIsRetrievedWithItsRules()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var engine = new DecisionSupportStandIn("practice", "secret"))
            {
                Configure(engine);
                var requester = new PatientEvaluationRequester();

                // Both calls take the server's connection, which is where the requester finds the
                // parameters Configure saved.
                PESResponse published = requester.PublishSimpleCatalog(server.RuntimeContext.DBConnection, "HTN", "Hypertension", "Blood pressure rules", new[] { "R-101", "R-205" });
                PESResponse retrieved = requester.RetrieveCatalog(server.RuntimeContext.DBConnection, "HTN");

                Assert.False(published.HasError);
                Assert.Equal("Hypertension", engine.Catalogs["HTN"].Name);
                Assert.Equal(ACKTYPE.RESULT, retrieved.PESRespAck.TYPE);
                // The published rule ids come back in their order as the retrieve response's data,
                // typed as objects.
                Assert.Equal(new object[] { "R-101", "R-205" }, retrieved.PESRespData);
            }
        }

        [Fact]
        public void RuleIdsPassedAsObjectsArePublishedWithTheCatalog()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var engine = new DecisionSupportStandIn("practice", "secret"))
            {
                Configure(engine);
                var requester = new PatientEvaluationRequester();

                // An object array of ids is published the same way as a string array.
                requester.PublishSimpleCatalog(server.RuntimeContext.DBConnection, "DM", "Diabetes", "Glucose rules", new object[] { "R-301", "R-302" });
                PESResponse retrieved = requester.RetrieveCatalog(server.RuntimeContext.DBConnection, "DM");

                Assert.Equal(new object[] { "R-301", "R-302" }, retrieved.PESRespData);
            }
        }

        [Fact]
        public void EachCatalogsBatchIsEvaluatedOnItsOwnAndAPatientWithoutAClinicalDocumentFailsOnlyHisBatch()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var engine = new DecisionSupportStandIn("practice", "secret"))
            {
                Configure(engine);
                // The first patient is saved with a person and an ExternalID, so he exists in the
                // store. The second patient Uid is random and matches no row.
                Guid patientUid;
                using (var oc = new ObjectContext())
                {
                    Person person = new PersonFactory(oc).CreateObject();
                    person.FirstName = "Ann";
                    person.LastName = "Lee";
                    Patient patient = new PatientFactory(oc).CreateObject();
                    patient.PersonUid = person.PersonUid;
                    patient.ExternalID = "P-77";
                    patientUid = patient.PatientUid;
                    oc.SaveChanges();
                }

                // The stored patient's C-CDA comes from the quality-reporting assembly PQRSUtil, which is not here, so
                // his batch fails; the unknown patient's batch still goes to the engine, without a message for him.
                object[] results = new PatientEvaluationRequester().EvaluatePatientList(server.RuntimeContext.DBConnection, new[]
                {
                    new CDSPatient(patientUid, "FLU"),
                    new CDSPatient(Guid.NewGuid(), "A1C")
                });

                Assert.Equal(1, results[0]);
                Assert.Equal(0, results[1]);
                Assert.Contains("PQRSUtil", (string)results[2]);
                // Only the A1C batch reaches the engine, and it carries one document.
                EvaluationBatch batch = Assert.Single(engine.Batches);
                Assert.Equal("A1C", batch.CatalogName);
                // The one document is an MCCI_IN200100 message with no RCMR_IN000002UV01 child,
                // since no clinical document is added for the unknown patient.
                var request = Assert.Single(batch.Documents).Root;
                Assert.Equal("MCCI_IN200100", request.Name.LocalName);
                Assert.DoesNotContain(request.Elements(), e => e.Name.LocalName == "RCMR_IN000002UV01");
            }
        }
    }
}
