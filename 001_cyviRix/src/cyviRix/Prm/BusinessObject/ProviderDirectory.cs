using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ProviderDirectory : ProviderDirectoryBase
    {
        /// <summary>
        /// The provider's active directory entry for the organization of the service site; the provider's first active
        /// entry when the site has no organization entry (or none is given). Entries carry the provider's PersonUid.
        /// </summary>
        public static ProviderDirectory GetProviderDirectory(Provider provider, Guid serviceSiteUid)
        {
            var factory = new ProviderDirectoryFactory(provider.Context);
            var organization = serviceSiteUid == Guid.Empty ? null : new OrganizationDirectoryFactory(provider.Context).FindFirst("ServiceSiteUid = {0} and Inactive = 0", serviceSiteUid);
            return (organization == null ? null : factory.FindFirst("ProviderUid = {0} and OrganizationID = {1} and Inactive = 0", provider.PersonUid, organization.OrganizationID))
                ?? factory.FindFirst("ProviderUid = {0} and Inactive = 0", provider.PersonUid);
        }

        /// <summary>A Surescripts provider id is 13 characters: the prescriber's 10 and the location's 3.</summary>
        public static bool IsSPIValid(string spi)
        {
            return !string.IsNullOrEmpty(spi) && spi.Length == 13;
        }

        /// <summary>True when the practice prescribes through the provider directory: it holds an active entry.</summary>
        public static bool IsProviderDirectoryEnabled(ObjectContext context)
        {
            return new ProviderDirectoryFactory(context).FindFirst("Inactive = 0") != null;
        }
    }

    public class ProviderDirectoryFactory : ObjectFactory<ProviderDirectory>
    {
        public ProviderDirectoryFactory(ObjectContext context) : base(context) { }
    }
}
