/*
 * Tests that revalidating a guardian's portal links deactivates only the links to patients who
 * have reached the legal age of consent, except a link flagged to ignore age. It also tests that a
 * deactivated link can be activated again without adding a row. PatientAged gives each person both
 * an age and a matching birthdate, so either field yields the same answer.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.PatientPortal;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.PatientPortal
{
    [Collection("Start")]
    public class PortalAccessTests
    {
        static Person PatientAged(ObjectContext oc, int years)
        {
            Person person = new PersonFactory(oc).CreateObject();
            person.AgeInYears = years;
            // The birthdate falls one day before this year's anniversary, so it gives the same age
            // as AgeInYears.
            person.Birthdate = DateTime.Today.AddYears(-years).AddDays(-1);
            new PatientFactory(oc).CreateObject().PersonUid = person.PersonUid;
            return person;
        }

        [Fact]
        public void AParentLosesPortalAccessToAChildWhoCameOfAgeButKeepsHisOwnAndAYoungerChilds()
        {
            using (ServerHost.Start(new StringWriter()))
            using (var oc = new ObjectContext())
            {
                // With 18 as the legal age, the 19- and 20-year-olds count as adults and the
                // 12-year-old does not.
                ListProductParameter.SetParameterValue(oc, SystemGuid.ProductParameter_LegalAgeToConsent, 18);
                Person parent = PatientAged(oc, 45), grown = PatientAged(oc, 19), young = PatientAged(oc, 12), kept = PatientAged(oc, 20);
                oc.SaveChanges();
                var repository = new RelPatientPersonWebRepository(oc);
                foreach (Person patient in new[] { parent, grown, young, kept })
                {
                    // The loop includes the parent's link to himself, so his own access goes
                    // through the same validation.
                    repository.CreateActivateRelationship(parent.PersonUid, patient.PersonUid);
                }
                // IgnoreAge on the 20-year-old's link is what keeps it active below, even though
                // he is an adult.
                repository.Get(parent.PersonUid, kept.PersonUid).IgnoreAge = true;
                oc.SaveChanges();

                repository.ValidateAndSavePersonEntries(parent.PersonUid);

                Assert.Equal(RelPatientPersonWeb.Inactives.PatientIsAdult, repository.Get(parent.PersonUid, grown.PersonUid).Inactive);
                Assert.Equal(RelPatientPersonWeb.Inactives.ActiveIsPortal, repository.Get(parent.PersonUid, young.PersonUid).Inactive);
                Assert.Equal(RelPatientPersonWeb.Inactives.ActiveIsPortal, repository.Get(parent.PersonUid, parent.PersonUid).Inactive);
                Assert.Equal(RelPatientPersonWeb.Inactives.ActiveIsPortal, repository.Get(parent.PersonUid, kept.PersonUid).Inactive);
                using (var later = new ObjectContext())
                {
                    // A new context lists three patients although four rows exist, as the count
                    // below shows. Get by person therefore returns only active links: the parent,
                    // the minor and the age-ignoring adult.
                    Assert.Equal(new[] { parent.PersonUid, young.PersonUid, kept.PersonUid }.OrderBy(u => u),
                        new RelPatientPersonWebRepository(later).Get(parent.PersonUid).Select(r => r.PatientUid).OrderBy(u => u));
                }

                // Activating the adult link again reuses its row, so the count stays at 4 and does
                // not become 5.
                repository.CreateActivateRelationship(parent.PersonUid, grown.PersonUid);
                Assert.Equal(RelPatientPersonWeb.Inactives.ActiveIsPortal, repository.Get(parent.PersonUid, grown.PersonUid).Inactive);
                Assert.Equal(4, new RelPatientPersonWebFactory(oc).Find("PersonUid = {0}", parent.PersonUid).Count);
            }
        }
    }
}
