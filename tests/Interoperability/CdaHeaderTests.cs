/*
 * Tests HeaderSectionDataMapper, which builds ClinicalDocumentHeaderData from a hint naming the
 * patient uid, a template id list and a title. The organisation part comes from PracticeSettings
 * and the "RegistrationCustomerNumber" product parameter. The patient part comes from the
 * Patient's Person and its coded list rows. Mappers.Create and the mapper are given the same
 * BuilderHelpers instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.ClincalDocument.DocumentData;
using FrameworkBO.Util.ClincalDocument.FieldMapping;
using FrameworkBO.Util.ClincalDocument.Hint.CcdHint;
using FrameworkBO.Util.ClincalDocument.Interface;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Interoperability
{
    /// <summary>
    /// Runs in the "Start" collection so the server start is not shared in parallel.
    /// </summary>
    [Collection("Start")]
    public class CdaHeaderTests
    {
        [Fact]
        public void HeaderCarriesThePracticeAndThePatientUnderThePracticesOid()
        {
            using (ServerHost.Start(new StringWriter()))
            using (var oc = new ObjectContext())
            {
                new PracticeSettingsFactory(oc).CreateObject().Name = "Main Street Clinic";
                ListProductParameter number = new ListProductParameterFactory(oc).CreateObject();
                number.ParameterName = "RegistrationCustomerNumber";
                // 4711 appears both as the organisation's CustomerNumber and at the end of the
                // patient id root.
                number.StringValue = "4711";

                Person person = new PersonFactory(oc).CreateObject();
                person.FirstName = "Ann";
                person.LastName = "Lee";
                // The aka names become a second name entry.
                person.AkaFirstName = "Annie";
                person.AkaLastName = "Lee";
                // A leap day, which must come back unchanged as the DOB.
                person.Birthdate = new DateTime(1980, 2, 29);
                person.Email1 = "ann@example.org";
                ListGender female = new ListGenderFactory(oc).CreateObject();
                female.ANSICode = "F";
                female.Name = "Female";
                person.Gender = female;
                ListMaritalStatus married = new ListMaritalStatusFactory(oc).CreateObject();
                married.ANSICode = "M";
                married.Name = "Married";
                person.MaritalStatus = married;
                ListRace race = new ListRaceFactory(oc).CreateObject();
                race.ANSICode = "2106-3";
                race.Name = "White";
                person.PrimaryRace = race;
                ListEthnicity ethnicity = new ListEthnicityFactory(oc).CreateObject();
                ethnicity.ANSICode = "2186-5";
                ethnicity.Name = "Not Hispanic or Latino";
                person.PrimaryEthnicity = ethnicity;
                ListLanguage english = new ListLanguageFactory(oc).CreateObject();
                // The language code is taken from ExternalID, not from an ANSICode.
                english.ExternalID = "en";
                person.Language = english;
                Patient patient = new PatientFactory(oc).CreateObject();
                patient.Person = person;
                patient.ExternalID = "MRN-1001";
                oc.SaveChanges();

                var helpers = new BuilderHelpers();
                // The hint carries only the patient uid, as a string.
                var hint = new CcdHintHeader { Patient = new CcdHintItem { Uid = patient.PatientUid.ToString() } };
                var templates = new List<IdentifierDataType> { new IdentifierDataType("2.16.840.1.113883.10.20.22.1.2", "2015-08-01") };

                // The title and the template list given here are copied into the header.
                var header = (ClinicalDocumentHeaderData)new HeaderSectionDataMapper(Mappers.Create(helpers), helpers, hint).MapData(oc, templates, "Summary of care");

                Assert.Equal("Summary of care", header.Title);
                Assert.Equal("2.16.840.1.113883.10.20.22.1.2", Assert.Single(header.TemplateIds).Root);
                Assert.Equal("Main Street Clinic", header.OrganizationData.Name);
                Assert.Equal("4711", header.OrganizationData.CustomerNumber);
                PatientData data = header.PatientData;
                // The root is a fixed prefix ending in the customer number 4711, and the extension
                // is the patient's ExternalID.
                Assert.Equal("2.16.840.1.113883.3.8.1.9.5.4.169879.4711", data.Id.Root);
                Assert.Equal("MRN-1001", data.Id.Extension);
                // The legal name comes first with use "L", then the aka name with use "P".
                Assert.Equal(new[] { "L", "P" }, data.Names.ConvertAll(n => n.Use));
                Assert.Equal("Annie", data.Names[1].FirstName);
                Assert.Equal("F", data.GenderCode.Code);
                // The gender ANSICode "F" becomes a code in this code system.
                Assert.Equal("2.16.840.1.113883.5.1", data.GenderCode.CodeSystem);
                Assert.Equal("2106-3", data.Race.Code);
                Assert.Equal("en", data.LanguageCode.Code);
                Assert.Equal(new DateTime(1980, 2, 29), data.DOB);
                Assert.Equal("ann@example.org", Assert.Single(data.EmailAddresses).Address);
                // With no address stored, the list is empty rather than null. With no author data,
                // Authors is empty as well.
                Assert.Empty(data.Address);
                Assert.Empty(header.Authors);
            }
        }

        [Fact]
        public void WithoutAPatientHintTheHeaderHasNoPatientAndKeepsItsDefaultTitle()
        {
            using (ServerHost.Start(new StringWriter()))
            using (var oc = new ObjectContext())
            {
                new PracticeSettingsFactory(oc).CreateObject().Name = "Main Street Clinic";
                oc.SaveChanges();
                var helpers = new BuilderHelpers();

                // Both the template list and the title are null.
                var header = (ClinicalDocumentHeaderData)new HeaderSectionDataMapper(Mappers.Create(helpers), helpers, new CcdHintHeader()).MapData(oc, null, null);

                Assert.Null(header.PatientData);
                // A null title falls back to this default.
                Assert.Equal("Continuity of Care Document", header.Title);
                // Without the product parameter, CustomerNumber is the empty string, not null.
                Assert.Equal("", header.OrganizationData.CustomerNumber);
            }
        }
    }
}
