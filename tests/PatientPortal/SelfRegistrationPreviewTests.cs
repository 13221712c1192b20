/*
 * Tests of the portal self-registration preview and apply steps, each run against a started server
 * host. The HTML generator taken from the host's container works in two modes. Given one matched
 * Person, it compares that person with the incoming account. Given no person and a list of matched
 * PersonUids, it lists each active candidate by external id and name. The apply step, given no
 * person, creates and saves a new patient. NewPatient builds the Person and linked Patient that
 * the previews read, and each test saves its context before calling the code under test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.PatientPortal
{
    [Collection("Start")]
    public class SelfRegistrationPreviewTests
    {
        // A portal self-registration matched to one local patient is shown as an update of that patient (a row per
        // incoming value, beside the local one); matched to several, it links each candidate for the duplication to be
        // fixed first. Nothing in the server asks for the preview; nothing here passes the portal's licence (asset 540074).
        [Fact]
        public void OneMatchPreviewsTheUpdateAndSeveralMatchesLinkEachCandidate()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // Both patients share a first and last name, so only the external ids P-1 and P-2
                // tell their candidate links apart.
                Person ada = NewPatient(context, "Ada", "Lovelace", "P-1");
                Person twin = NewPatient(context, "Ada", "Lovelace", "P-2");
                context.SaveChanges();
                var account = new IcInteliChartAccountDto { FirstName = "Adah", LastName = "Lovelace" };
                var generator = server.Container.GetInstance<IIcHtmlGenerator<NewSelfRegistrationDto>>();

                // The incoming FirstName "Adah" differs from the local "Ada" so that its row shows
                // two different values.
                var update = generator.GenerateHtml(context, ada, new NewSelfRegistrationDto { InteliChartAccountDto = account });
                Assert.Contains("Accept to update the patient.", update.Html);
                // Spaces are stripped from the markup so the check does not depend on how the
                // cells are spaced; the row reads field name, local value, then incoming value.
                Assert.Contains("<td>FirstName</td><td>Ada</td><td>Adah</td>", update.Html.Replace(" ", ""));
                // Two rows, one for each value set on the account: FirstName and LastName.
                Assert.Equal(2, update.GeneratedRowCount);

                // Passing null for the person, with PersonUids in MatchedPatientGuids, selects the
                // multiple-match output instead of an update.
                var duplicates = generator.GenerateHtml(context, null, new NewSelfRegistrationDto
                {
                    InteliChartAccountDto = account,
                    MatchedPatientGuids = new List<Guid> { ada.PersonUid, twin.PersonUid }
                });
                Assert.StartsWith("Matched to multiple patients", duplicates.Html);
                Assert.Contains("P-1 Ada Lovelace", duplicates.Html);
                Assert.Contains("P-2 Ada Lovelace", duplicates.Html);
            }
        }

        // A candidate made inactive since the match gets no link; the active ones still do.
        [Fact]
        public void AnInactiveCandidateIsLeftOutOfTheLinks()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                Person ada = NewPatient(context, "Ada", "Lovelace", "P-1");
                Person gone = NewPatient(context, "Ada", "Lovelace", "P-3");
                // Only the Person is marked inactive; its Patient row is left unchanged.
                gone.Inactive = true;
                context.SaveChanges();
                var generator = server.Container.GetInstance<IIcHtmlGenerator<NewSelfRegistrationDto>>();

                var duplicates = generator.GenerateHtml(context, null, new NewSelfRegistrationDto
                {
                    InteliChartAccountDto = new IcInteliChartAccountDto { FirstName = "Ada", LastName = "Lovelace" },
                    MatchedPatientGuids = new List<Guid> { ada.PersonUid, gone.PersonUid }
                });
                Assert.Contains("P-1 Ada Lovelace", duplicates.Html);
                Assert.DoesNotContain("P-3", duplicates.Html);
            }
        }

        // A self-registration matched to no local patient makes a new patient, saved with the name and address sent.
        [Fact]
        public void AnUnmatchedSelfRegistrationIsSavedAsANewPatient()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var account = new IcInteliChartAccountDto { FirstName = "Ada", LastName = "Lovelace", AddressLine1 = "1 Main St", City = "Town" };
                // With a null person, the self-registration is applied as a new patient rather
                // than as an update.
                var applied = new IcMessageUpdateSelfRegistration().ApplySelfRegistrationChanges(new ObjectContext(), null, new NewSelfRegistrationDto { InteliChartAccountDto = account });

                Assert.True(applied.success);
                // The returned patientUid is looked up as a PersonUid through a fresh context.
                // This proves the new patient was saved to the store, and Assert.Single proves
                // exactly one was made.
                Patient patient = Assert.Single(new PatientFactory(new ObjectContext()).Find("PersonUid={0}", applied.patientUid));
                Assert.Equal("Lovelace", patient.Person.LastName);
                Assert.Equal("1 Main St", patient.Person.Address1.Address1);
            }
        }

        /// <summary>
        /// Creates a Person and a Patient whose PersonUid points back to it, then returns the
        /// Person. Nothing is saved here; the caller saves.
        /// </summary>
        static Person NewPatient(ObjectContext context, string first, string last, string externalId)
        {
            Person person = new PersonFactory(context).CreateObject();
            person.FirstName = first;
            person.LastName = last;
            Patient patient = new PatientFactory(context).CreateObject();
            patient.PersonUid = person.PersonUid;
            patient.ExternalID = externalId;
            return person;
        }
    }
}
