/*
 * Builds an UpdateClinicName XML request listing the prescribers whose clinic name differs from
 * the given one. Provider directory entries for the pharmacy clearinghouse are filtered and sorted
 * in a LINQ query. Each text value passes through the prescribe service's Scrub before it enters
 * the document, alongside fixed version and vendor details.
 */
using System.Xml.Linq;
using Neo.Core;
using cyviRix.FrameworkBO.Services.NCPDP;
using System.Linq;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.NCPDPD
{
	public class V6R1eUpdateClinicNameNorsaviaXMLGenerator
	{
		private readonly IPrescribeService _prescribeService;

		public V6R1eUpdateClinicNameNorsaviaXMLGenerator()
		{
			_prescribeService = new PrescribeService();
		}

		/// <summary>
		/// Lets a caller supply its own prescribe service, which performs all the scrubbing.
		/// </summary>
		public V6R1eUpdateClinicNameNorsaviaXMLGenerator(IPrescribeService prescribeService)
		{
			_prescribeService = prescribeService;
		}

		/// <summary>
		/// Create an XML document containing a Update-Clinic-Name-Request
		/// </summary>
		/// <param name="clinicName">The clinic name</param>
		/// <param name="oc">The object context</param>
		public XDocument GenerateUpdateClinicNameRequest(string clinicName,
			ObjectContext oc)
		{
			XDocument xdoc = XDocument.Parse("<UpdateClinicName/>");

			IEntityObjectList<OrganizationDirectory> orgDirs = new OrganizationDirectoryFactory(oc).Find(
				"IntegrationPartnerUid = {0}", SystemGuid.PharmacyClearinghouseSureScriptsUid);
			IEntityObjectList<ProviderDirectory> allProviderDirs = new ProviderDirectoryFactory(oc).Find(
				"PharmacyClearinghouseUid = {0}", SystemGuid.PharmacyClearinghouseSureScriptsUid
				);

			// The query runs when its elements are added here. A provider is listed only when its
			// directory entry and linked provider are active, its provider id is set, and its
			// clinic name differs from clinicName, so providers already on that name are left out.
			// Rows are ordered by the unscrubbed SPI.
			xdoc.Root.Add(
			 new XAttribute("exportMajorVersion", "6"),
			 new XAttribute("exportMinorVersion", "1"),
			 new XElement("ClinicName", clinicName),
			 new XElement("CustomerNumber", "test"),
			 new XElement("MailboxName", "4"),
			 new XElement("Providers",
				from x in allProviderDirs
				where x.Inactive == false &&
					  x.ProviderUid != System.Guid.Empty &&
					  x.Provider.Inactive == false &&
					  x.ClinicNameWithNoDefault != clinicName
				orderby x.SPI
				select new XElement("Provider",
								  new XElement("SPI", _prescribeService.Scrub(x.SPI)),
								  new XElement("NPI", _prescribeService.Scrub(x.NPI)),
								  new XElement("FirstName", _prescribeService.Scrub(x.FirstName)),
								  new XElement("LastName", _prescribeService.Scrub(x.LastName))
								  )// provider
			  ),// providers
			 new XElement("eRxVendorName", _prescribeService.Scrub(PrescribeService.eRxVendorName)),
			 new XElement("eRxApplicationName", _prescribeService.Scrub(PrescribeService.eRxApplicationName)),
			 new XElement("eRxAppVersion", _prescribeService.Scrub(PrescribeService.eRxAppVersion))
		 );

			return xdoc;
		}
	}
}
