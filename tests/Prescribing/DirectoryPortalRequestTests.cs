/*
 * Builds directory request XML with four V6R1 generators, each given the prescribing service from
 * the started server's container, and reads back the generated elements and attributes. Two
 * helpers create prescriber and organization directory rows under the same clearinghouse. Each
 * test saves its rows first and, where a generator takes a context, hands it a fresh
 * ObjectContext, so only stored data reaches the request. The cases cover the practice and mailbox
 * on a registration, the test-mode mailbox choice, the configuration on a prescriber-id request,
 * active-only filtering and ordering for portal activation, and which prescribers a clinic rename
 * targets.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.NCPDPD;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// The e-prescribing network's directory requests beside a prescriber's registration, built with the start's
    /// prescribing service: registering an organization, asking for the practice's prescriber ids, activating the
    /// portal for the active organizations and prescribers, and renaming the clinic for the prescribers still under
    /// another name.
    /// </summary>
    [Collection("Start")]
    public class DirectoryPortalRequestTests
    {
        /// <summary>
        /// Creates a provider with a new person and its directory entry under the clearinghouse,
        /// with a last name built from the SPI. The two flags differ: inactive marks the directory
        /// entry and providerInactive marks the provider behind it, and the portal test expects
        /// either one to keep the prescriber out.
        /// </summary>
        static ProviderDirectory Prescriber(ObjectContext context, string spi, string clinicName, bool inactive = false, bool providerInactive = false)
        {
            var provider = new ProviderFactory(context).CreateObject();
            provider.PersonUid = new PersonFactory(context).CreateObject().PersonUid;
            provider.Inactive = providerInactive;
            var directory = new ProviderDirectoryFactory(context).CreateObject();
            directory.ProviderUid = provider.ProviderUid;
            directory.PharmacyClearinghouseUid = SystemGuid.PharmacyClearinghouseSureScriptsUid;
            directory.SPI = spi;
            directory.LastName = "Prescriber " + spi;
            directory.ClinicNameWithNoDefault = clinicName;
            directory.Inactive = inactive;
            return directory;
        }

        /// <summary>
        /// Creates an organization directory row under the clearinghouse partner, named "Clinic "
        /// plus its id (for example "Clinic ORG-1"), which is the name the registration request is
        /// checked for.
        /// </summary>
        static OrganizationDirectory Organization(ObjectContext context, string id, bool inactive = false)
        {
            var organization = new OrganizationDirectoryFactory(context).CreateObject();
            organization.IntegrationPartnerUid = SystemGuid.PharmacyClearinghouseSureScriptsUid;
            organization.OrganizationID = id;
            organization.OrganizationName = "Clinic " + id;
            organization.Inactive = inactive;
            return organization;
        }

        [Fact]
        public void AnOrganizationIsRegisteredWithThePracticeAndTheDirectorysMailbox()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                new PracticeSettingsFactory(context).CreateObject().Name = "Main Street Clinic";
                new ListPharmacyClearinghouseFactory(context).CreateObject(SystemGuid.PharmacyClearinghouseSureScriptsUid).Name = "Surescripts";
                // This is the organization directory's transmission configuration at its fixed
                // system id; its client id is the mailbox the request must name.
                new TransmissionConfigurationFactory(context).CreateObject(SystemGuid.TransmissionConfigurationeRxOrganizationDirectoryUid).NorsaviaClientID = "org-mailbox";
                OrganizationDirectory organization = Organization(context, "ORG-1");
                context.SaveChanges();

                // This generator is handed the organization object itself, and the assertions read
                // the eRxPRVBRDOutbound element below the root.
                XElement request = new V6R1eOrganizationDirectoryNorsaviaXMLGenerator(server.Container.GetInstance<IPrescribeService>())
                    .GenerateOrganizationDirectoryRequest("AddOrganization", organization, Guid.NewGuid()).Root.Element("eRxPRVBRDOutbound");

                // Value tuples let each Assert.Equal compare two attributes at once; the
                // clearinghouse attribute is expected to carry the list row's name set above.
                Assert.Equal(("AddOrganization", "Surescripts"), ((string)request.Attribute("RequestType"), (string)request.Attribute("PharmacyClearinghouse")));
                Assert.Equal(("ORG-1", "Clinic ORG-1"), ((string)request.Element("OrganizationDirectory").Attribute("OrganizationID"), (string)request.Element("OrganizationDirectory").Attribute("OrganizationName")));
                Assert.Equal("Main Street Clinic", (string)request.Element("PracticeSettings").Attribute("Practice"));
                Assert.Equal("org-mailbox", (string)request.Element("TransmissionConfiguration").Attribute("NorsaviaClientID"));
            }
        }

        [Fact]
        public void ThePracticesPrescriberIdsAreAskedForAtTheNetworksTestMailboxInTestMode()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // Test mode on the integration partner is what makes the request name the QA
                // mailbox rather than the production one set beside it.
                new ListIntegrationPartnerFactory(context).CreateObject(SystemGuid.ListIntegrationPartnerSurescriptseRxServiceUid).TestMode = true;
                var network = new ListPharmacyClearinghouseFactory(context).CreateObject(SystemGuid.PharmacyClearinghouseSureScriptsUid);
                network.QAMailboxName = "qa-mailbox";
                network.ProductionMailboxName = "production-mailbox";
                var customer = new ListProductParameterFactory(context).CreateObject();
                customer.ParameterName = "RegistrationCustomerNumber";
                customer.StringValue = "C-42";
                context.SaveChanges();

                // A fresh context is passed so the generator reads only the rows saved above.
                XElement request = new V6R1PracticeDirectorySPINorsaviaXMLGenerator(server.Container.GetInstance<IPrescribeService>())
                    .GeneratePracticeDirectorySPIRequest(new ObjectContext()).Root;

                Assert.Equal(("C-42", "qa-mailbox"), ((string)request.Element("CustomerNumber"), (string)request.Element("MailboxName")));
                // No organization directory configuration was saved in this test, so the request
                // carries no TransmissionConfiguration element.
                Assert.Null(request.Element("TransmissionConfiguration"));
            }
        }

        [Fact]
        public void ThePrescriberIdRequestNamesTheDirectorysTransmissionConfiguration()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // The partner row exists here but stays out of test mode, unlike in the previous
                // test.
                new ListIntegrationPartnerFactory(context).CreateObject(SystemGuid.ListIntegrationPartnerSurescriptseRxServiceUid);
                new ListPharmacyClearinghouseFactory(context).CreateObject(SystemGuid.PharmacyClearinghouseSureScriptsUid).ProductionMailboxName = "production-mailbox";
                new TransmissionConfigurationFactory(context).CreateObject(SystemGuid.TransmissionConfigurationeRxOrganizationDirectoryUid).NorsaviaClientID = "org-mailbox";
                context.SaveChanges();

                XElement configuration = new V6R1PracticeDirectorySPINorsaviaXMLGenerator(server.Container.GetInstance<IPrescribeService>())
                    .GeneratePracticeDirectorySPIRequest(new ObjectContext()).Root.Element("TransmissionConfiguration");

                // The uid attribute is parsed back to a Guid so it is compared with the fixed
                // system id rather than with a string form.
                Assert.Equal(("org-mailbox", SystemGuid.TransmissionConfigurationeRxOrganizationDirectoryUid),
                    ((string)configuration.Attribute("NorsaviaClientID"), Guid.Parse((string)configuration.Attribute("TransmissionConfigurationUid"))));
            }
        }

        [Fact]
        public void ThePortalIsActivatedForTheActiveOrganizationsAndPrescribersOnly()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // Rows are created out of id order and include inactive ones, so the expected
                // lists check both the filtering and the ascending order.
                Organization(context, "ORG-2");
                Organization(context, "ORG-1");
                Organization(context, "ORG-0", inactive: true);
                Prescriber(context, "SPI-2", "Main");
                Prescriber(context, "SPI-1", "Main");
                Prescriber(context, "SPI-3", "Main", inactive: true);
                // This prescriber has an active directory entry but an inactive provider, and is
                // expected to be left out just like SPI-3.
                Prescriber(context, "SPI-4", "Main", providerInactive: true);
                context.SaveChanges();

                XElement request = new V6R1eActivatePortalNorsaviaXMLGenerator(server.Container.GetInstance<IPrescribeService>())
                    .GenerateActivatePortalRequest(V6R1eActivatePortalNorsaviaXMLGenerator.PortalVersionEnum.v6_1_erx, new ObjectContext()).Root;

                // The enum value is written as its name.
                Assert.Equal("v6_1_erx", (string)request.Element("PortalVersion"));
                // ORG-0 is inactive and must be absent, and ORG-1 must come before ORG-2 even
                // though it was created after it.
                Assert.Equal(new[] { "ORG-1", "ORG-2" }, request.Element("Organizations").Elements().Select(o => (string)o.Element("OrganizationID")));
                Assert.Equal(new[] { "SPI-1", "SPI-2" }, request.Element("Providers").Elements().Select(p => (string)p.Element("SPI")));
            }
        }

        [Fact]
        public void TheClinicIsRenamedForThePrescribersStillUnderAnotherName()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // SPI-1 is active under the old name, SPI-2 already carries the new name and SPI-3
                // is inactive, so only SPI-1 should be renamed.
                Prescriber(context, "SPI-1", "Old Clinic");
                Prescriber(context, "SPI-2", "New Clinic");
                Prescriber(context, "SPI-3", "Old Clinic", inactive: true);
                context.SaveChanges();

                XElement request = new V6R1eUpdateClinicNameNorsaviaXMLGenerator(server.Container.GetInstance<IPrescribeService>())
                    .GenerateUpdateClinicNameRequest("New Clinic", new ObjectContext()).Root;

                Assert.Equal("New Clinic", (string)request.Element("ClinicName"));
                Assert.Equal(new[] { "SPI-1" }, request.Element("Providers").Elements().Select(p => (string)p.Element("SPI")));
            }
        }
    }
}
