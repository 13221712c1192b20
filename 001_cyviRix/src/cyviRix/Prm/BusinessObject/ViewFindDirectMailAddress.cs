/*
 * Entity object for a direct mail address, with its owner's names, flags, and provider, service
 * site and transmission configuration uids. Its static finder builds a factory on the given
 * ObjectContext and filters rows by ProviderUid. That finder is the one path this file gives from
 * a provider to its addresses.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindDirectMailAddress : EntityObject
    {
        public string DirectMailAddress { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FullName { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsDefault { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// IsOrganization and IsProvider are ints while IsDefault is a bool, so callers compare the
        /// ints rather than test them as flags.
        /// </summary>
        public int IsOrganization { get { return GetValue<int>(); } set { SetValue(value); } }
        public int IsProvider { get { return GetValue<int>(); } set { SetValue(value); } }
        public string OrganizationName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Password { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid TransmissionConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>The direct mail addresses a provider can send from.</summary>
        public static IEntityObjectList<ViewFindDirectMailAddress> FindFromAddressForProvider(ObjectContext context, Guid providerUid)
        {
            // A new factory is built on each call, and the result may be empty when the provider
            // has no rows.
            return new ViewFindDirectMailAddressFactory(context).Find("ProviderUid = {0}", providerUid);
        }
    }

    public class ViewFindDirectMailAddressFactory : ObjectFactory<ViewFindDirectMailAddress>
    {
        public ViewFindDirectMailAddressFactory(ObjectContext context) : base(context) { }
    }
}
