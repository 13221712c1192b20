/*
 * Builds the ActivatePortal request document. It lists the active organizations and active
 * providers tied to the Surescripts clearinghouse GUID, plus the portal version, fixed customer
 * number and mailbox values, and the vendor and application identifiers. Organizations are sorted
 * by OrganizationID and providers by SPI, and each of their values passes through Scrub.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Util.NCPDPD
{
    public class V6R1eActivatePortalNorsaviaXMLGenerator
    {
        private readonly IPrescribeService _prescribeService;

        public V6R1eActivatePortalNorsaviaXMLGenerator()
        {
            _prescribeService = new PrescribeService();
        }

        public V6R1eActivatePortalNorsaviaXMLGenerator(IPrescribeService prescribeService)
        {
            _prescribeService = prescribeService;
        }

        public XDocument GenerateActivatePortalRequest(PortalVersionEnum portalVersion, ObjectContext oc)
        {
            var doc = XDocument.Parse("<ActivatePortal/>");

            // Organizations are matched on IntegrationPartnerUid and providers on
            // PharmacyClearinghouseUid, both against the same clearinghouse GUID.
            IEntityObjectList<OrganizationDirectory> dtOrgs = new OrganizationDirectoryFactory(oc).Find("IntegrationPartnerUid = {0}",SystemGuid.PharmacyClearinghouseSureScriptsUid);

            var prvrDirs = new ProviderDirectoryFactory(oc).Find("PharmacyClearinghouseUid = {0}", SystemGuid.PharmacyClearinghouseSureScriptsUid);

            // The LINQ queries are enumerated when their XElements are built here, and no matches
            // still write an empty Organizations or Providers element. PortalVersion is the enum
            // member's name, e.g. "v6_1_erx". In the provider filter, && stops before reading
            // x.Provider when ProviderUid is empty.
            doc.Root.Add(
                new XAttribute("exportMajorVersion", "6"),
                new XAttribute("exportMinorVersion", "2"),
                new XElement("PortalVersion", portalVersion.ToString()),
                new XElement("CustomerNumber", "test"),
                new XElement("MailboxName", "4"), /** 4 is the value when you use SS own eRx portal */
                new XElement("Organizations",
                    from org in dtOrgs
                        .Where(x => x.Inactive == false)
                        .OrderBy(x => x.OrganizationID)
                    select
                    new XElement("Organization",
                        new XElement("OrganizationID", _prescribeService.Scrub(org.OrganizationID)),
                        new XElement("ParentOrganizationID", _prescribeService.Scrub(org.ParentOrganizationID)),
                        new XElement("OrganizationName", _prescribeService.Scrub(org.OrganizationName))
                    )),
                new XElement("Providers",
                    from pd in prvrDirs
                        .Where(x => x.Inactive == false && x.ProviderUid != Guid.Empty && !x.Provider.Inactive)
                        .OrderBy(x => x.SPI)
                    select
                    new XElement("Provider",
                        new XElement("SPI", _prescribeService.Scrub(pd.SPI)),
                        new XElement("NPI", _prescribeService.Scrub(pd.NPI)),
                        new XElement("FirstName", _prescribeService.Scrub(pd.FirstName)),
                        new XElement("LastName", _prescribeService.Scrub(pd.LastName))
                    )),
                new XElement("eRxVendorName", _prescribeService.Scrub(PrescribeService.eRxVendorName)),
                new XElement("eRxApplicationName", _prescribeService.Scrub(PrescribeService.eRxApplicationName)),
                new XElement("eRxAppVersion", _prescribeService.Scrub(PrescribeService.eRxAppVersion))
            );

            return doc;
        }

        /// <summary>
        /// Member names are written verbatim as the PortalVersion text, so renaming one changes the
        /// request.
        /// </summary>
        public enum PortalVersionEnum
        {
            v10_6mu2,
            v6_1_erx,
            DRALANO_EPA_2017
        }
    }
}
