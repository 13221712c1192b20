using System;
using System.IO;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.Surescripts;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    [Collection("Start")]
    public class DirectoryEntryCreationTests
    {
        // A prescriber's new directory entry under an integration partner, before it is registered: it takes the
        // prescriber's name and e-mail (NormalizedProviderDirectoryCreator), a placeholder SPI on the root of the
        // prescriber's other entry, and the partner's parent organization; the identifiers stay for the registration.
        [Fact]
        public void ANewEntryTakesThePrescriberTheRootSpiAndTheParentOrganization()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                Guid partner = Guid.NewGuid();
                Person person = new PersonFactory(context).CreateObject();
                person.FirstName = "Grace";
                person.LastName = "Hopper";
                person.Email1 = "g.hopper@example.org";
                Provider provider = new ProviderFactory(context).CreateObject(person.PersonUid);
                provider.PersonUid = person.PersonUid;
                ProviderDirectory earlier = new ProviderDirectoryFactory(context).CreateObject();
                earlier.ProviderUid = person.PersonUid;
                earlier.SPI = "1234567890001";
                OrganizationDirectory organization = new OrganizationDirectoryFactory(context).CreateObject();
                organization.IntegrationPartnerUid = partner;
                organization.OrganizationID = "ORG-7";
                organization.OrganizationName = "Hopper Clinic";
                context.SaveChanges();

                var work = new ObjectContext();
                ProviderDirectory entry = new ProviderDirectoryCreator().CreateProviderDirectory(work, partner, person.PersonUid, null);

                Assert.Equal("1234567890(NEW)", entry.SPI);
                Assert.Equal("ORG-7", entry.OrganizationID);
                Assert.Equal(partner, entry.PharmacyClearinghouseUid);
                Assert.Equal("Hopper", entry.LastName);
                Assert.Equal("g.hopper@example.org", entry.Email);
                Assert.Null(entry.NPI);
            }
        }
    }
}
