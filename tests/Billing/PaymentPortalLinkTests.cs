/*
 * Builds payment-portal single sign-on links through the IClearGageService from the host's
 * container. Each test patient gets a person, a guarantor person, a responsible party and an
 * account whose relationship uid decides whether the guarantor is sent. The returned URL is
 * checked for its query fields, and the test also shows that a missing key yields an empty string.
 */
using System;
using System.IO;
using cyviRix.FrameworkBO.WebServices;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    /// <summary>
    /// Payment-portal single sign-on links: the patient dashboard's link carries the patient's chart fields and, when
    /// someone else is responsible for the patient's account, that guarantor's; without the portal credentials there
    /// is no link.
    /// </summary>
    [Collection("Start")]
    public class PaymentPortalLinkTests
    {
        [Fact]
        public void TheDashboardLinkCarriesThePatientAndAnotherResponsiblePartyAsGuarantor()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // Any relationship other than Relationship_Self makes the responsible party a
                // separate guarantor.
                Guid child = AddPatient(context, "Ann", "Lee", "P-7", "G-3", Guid.NewGuid());
                // With Self, the link carries the patient only and no "guarantor." fields.
                Guid adult = AddPatient(context, "Carl", "Diaz", "P-8", "G-4", SystemGuid.Relationship_Self);
                context.SaveChanges();
                var service = server.Container.GetInstance<IClearGageService>();

                // Each link is built with a fresh context over the saved rows.
                string childLink = service.GetClearGageUrl(new ObjectContext(), Parameters(child, "key-1"));
                string adultLink = service.GetClearGageUrl(new ObjectContext(), Parameters(adult, "key-1"));

                Assert.Contains("patient.PatientId=P-7", childLink);
                Assert.Contains("patient.LastName=Lee", childLink);
                Assert.Contains("guarantor.PatientId=G-3", childLink);
                // The guarantor's fields come from the guarantor person, whose first name is set
                // to "Guarantor".
                Assert.Contains("guarantor.FirstName=Guarantor", childLink);
                Assert.Contains("patient.PatientId=P-8", adultLink);
                Assert.DoesNotContain("guarantor.", adultLink);
                // With a null key, the service returns an empty string instead of a link.
                Assert.Equal("", service.GetClearGageUrl(new ObjectContext(), Parameters(child, null)));
            }
        }

        /// <summary>
        /// Fixed portal settings for the patient dashboard call; only the patient and the key
        /// change between calls.
        /// </summary>
        static ParametersDTO Parameters(Guid patientUid, string key)
        {
            return new ParametersDTO
            {
                clientID = "client-1", username = "practice", password = "pw", key = key, name = "Clinic",
                environment = "TEST", typeOfCall = "PatientDashboard", patientUid = patientUid
            };
        }

        /// <summary>
        /// Creates the patient and guarantor rows without saving them. It returns the PersonUid,
        /// not the PatientUid, and the tests pass that value as patientUid. The patient's chart is
        /// linked to the account only through person.MainAccountUid.
        /// </summary>
        static Guid AddPatient(ObjectContext context, string first, string last, string patientId, string guarantorId, Guid relationship)
        {
            Person person = new PersonFactory(context).CreateObject();
            person.FirstName = first;
            person.LastName = last;
            // Patient and guarantor have separate birthdates.
            person.Birthdate = new NeoDate(new DateTime(2010, 4, 1));
            Patient patient = new PatientFactory(context).CreateObject();
            patient.PersonUid = person.PersonUid;
            patient.ExternalID = patientId;
            Person guarantorPerson = new PersonFactory(context).CreateObject();
            guarantorPerson.FirstName = "Guarantor";
            guarantorPerson.LastName = last;
            guarantorPerson.Birthdate = new NeoDate(new DateTime(1980, 1, 1));
            AccountResponsibleParty responsible = new AccountResponsiblePartyFactory(context).CreateObject();
            responsible.PersonUid = guarantorPerson.PersonUid;
            responsible.ExternalID = guarantorId;
            Account account = new AccountFactory(context).CreateObject();
            account.AccountResponsiblePartyUid = responsible.AccountResponsiblePartyUid;
            account.ResponsiblePartyRelationshipUid = relationship;
            person.MainAccountUid = account.AccountUid;
            return person.PersonUid;
        }
    }
}
