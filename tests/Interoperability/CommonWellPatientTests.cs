/*
 * Exercises a CommonWellRepository against the in-process integration hub. Repository seeds two
 * transmission configurations that point at the hub, stores a PKCS#12 certificate there, and
 * returns a repository. Each test then drives enrolment, linking or merge calls through that
 * repository. Between calls it reads the hub's own lists of patients, persons and links to get the
 * URLs the next call needs. The hub's state is what the assertions compare against the
 * repository's responses, so calls follow creation order: a patient and a person exist before they
 * are linked, and a link exists before it is deleted.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util;
using FrameworkBO.WebServices.RestClients.CommonWell;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;
using CwPatient = FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects.Patient;
using CwPerson = FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects.Person;

namespace FrameworkBO.Tests.Interoperability
{
    /// <summary>
    /// CommonWell enrolment, patient links and merge: the repository's calls go through the integration engine to
    /// CommonWell (stand-in) with the organization's signed token, and change the patients, persons and links it holds.
    /// </summary>
    [Collection("Start")]
    public class CommonWellPatientTests
    {
        /// <summary>The organization's repository, its certificate stored in the engine (and trusted by CommonWell unless
        /// told otherwise).</summary>
        internal static CommonWellRepository Repository(ServerHost server, IntegrationHubStandIn hub, out X509Certificate2 certificate, bool trusted = true)
        {
            // Both configurations carry the same mailbox client id and use the hub's URL as their
            // sync address. They are saved in one SaveChanges before the repository is built.
            var context = new ObjectContext();
            foreach (string type in new[] { "Certificate", "CommonWell" })
            {
                TransmissionConfiguration tc = new TransmissionConfigurationFactory(context).CreateObject();
                tc.TransmissionType = type;
                tc.NorsaviaClientID = "mailbox-1";
                tc.DralanoVaultSyncURL = hub.Url;
            }
            context.SaveChanges();
            // The same PKCS#12 bytes go to the hub, with the password encrypted by StringCipher,
            // and into the certificate handed back to the caller. A test therefore holds exactly
            // the certificate the engine serves.
            byte[] pkcs12 = NorsaviaCertificateTests.Pkcs12("CN=CommonWell-TEST", "s3cret");
            hub.AddCertificate("CommonWell-TEST", pkcs12, StringCipher.Encrypt("s3cret", "<hash-password>"));
            certificate = new X509Certificate2(pkcs12, "s3cret");
            // With trusted set to false, the hub is never told to trust this certificate.
            if (trusted)
                hub.TrustCommonWellCertificate(certificate);
            // The "1.2.3" argument is the organization id that appears in the patient URLs the hub
            // assigns, as the first test checks with the "/v1/org/1.2.3/patient/" prefix.
            return new CommonWellRepository(server.RuntimeContext.DBConnection, true, "Dr. Ames", "Clinic", "1.2.3", "TREATMENT");
        }

        /// <summary>
        /// Leaves the hub with two patients, in the order they were added, and one person, with
        /// nothing linked yet.
        /// </summary>
        private static CommonWellRepository TwoPatientsAndAPerson(ServerHost server, IntegrationHubStandIn hub)
        {
            var repository = Repository(server, hub, out _);
            repository.addPatient(new CwPatient());
            repository.addPatient(new CwPatient());
            repository.addNewPerson(new CwPerson());
            return repository;
        }

        [Fact]
        public void APatientIsEnrolledLinkedToANewPersonAndThePersonUnenrolled()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var repository = Repository(server, hub, out _);

                var patient = repository.addPatient(new CwPatient());
                // URLs are read back from the hub because later calls need the URL the hub
                // assigned. Single holds because every test starts its own hub.
                string patientUrl = hub.CommonWellPatients.Single().Url;
                var person = repository.addNewPerson(new CwPerson());
                string personUrl = hub.CommonWellPersons.Single().Url;
                var link = repository.addPatientLinkToPerson(patientUrl, personUrl);
                // The patient URL is passed with a trailing slash, the same form the merge test
                // uses for its person lookups.
                var persons = repository.findPersons(patientUrl + "/");
                // Unenrolment runs after the link, so the person leaves enrolment while still
                // linked. The checks cover both the response text "false" and the hub's own
                // record.
                var unenrolled = repository.unenrollPerson(personUrl);

                Assert.True(patient.Response.active);
                Assert.StartsWith("/v1/org/1.2.3/patient/", patientUrl);
                Assert.Equal("true", person.Response.enrolled);
                Assert.Equal(patientUrl, link.Response.patient);
                Assert.Single(persons.Response);
                Assert.Equal("false", unenrolled.Response.enrolled);
                Assert.False(hub.CommonWellPersons.Single().Enrolled);
            }
        }

        [Fact]
        public void APersonsPatientLinksAreListedAndUnlinkedAndAnUnknownPatientIsNotLinked()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var repository = TwoPatientsAndAPerson(server, hub);
                string personUrl = hub.CommonWellPersons.Single().Url;
                foreach (var patient in hub.CommonWellPatients.ToList())
                    repository.addPatientLinkToPerson(patient.Url, personUrl);

                // Patient 999 was never added to the hub, so this call reports Error rather than
                // throwing. No link is recorded, which is why the listing below holds only the two
                // real patients.
                var unknown = repository.addPatientLinkToPerson("/v1/org/1.2.3/patient/999", personUrl);
                var before = repository.getPatientLink(personUrl + "/patientLink");
                // Links were made in patient order, so the hub's first link is the first
                // patient's. Deleting it leaves only the second patient's link.
                string linkId = hub.CommonWellPatientLinks.First().Id.ToString();
                var unlinked = repository.deletePatientLink(personUrl, linkId);
                // Deleting the same id a second time returns false instead of true.
                var again = repository.deletePatientLink(personUrl, linkId);
                var after = repository.getPatientLink(personUrl + "/patientLink");

                Assert.True(unknown.Error);
                Assert.Equal(hub.CommonWellPatients.Select(p => p.Url), before.Response.Select(l => l.patient));
                Assert.True(unlinked.Response);
                Assert.False(again.Response);
                Assert.Equal(hub.CommonWellPatients[1].Url, after.Response.Single().patient);
            }
        }

        [Fact]
        public void AMergedPatientIsReplacedByTheSurvivorWhichTakesItsPersons()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                var repository = TwoPatientsAndAPerson(server, hub);
                string duplicate = hub.CommonWellPatients[0].Url, survivor = hub.CommonWellPatients[1].Url;
                repository.addPatientLinkToPerson(duplicate, hub.CommonWellPersons.Single().Url);

                // A merge into the nonexistent patient 999 returns false and changes nothing, so
                // the next merge still starts from a duplicate with one linked person.
                var unknown = repository.mergePatient(duplicate + "/", "/v1/org/1.2.3/patient/999");
                // Before this call the duplicate has one person and the survivor none. Afterwards
                // the duplicate is inactive and the survivor holds that one person, while a lookup
                // of the duplicate finds none.
                var merged = repository.mergePatient(duplicate + "/", survivor);

                Assert.False(unknown.Response);
                Assert.True(merged.Response);
                Assert.False(repository.getPatient(duplicate).Response.active);
                Assert.True(repository.getPatient(survivor).Response.active);
                Assert.Single(repository.findPersons(survivor + "/").Response);
                Assert.Empty(repository.findPersons(duplicate + "/").Response);
            }
        }
    }
}
