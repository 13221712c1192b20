/*
 * Exposes the direct addresses a sender can use, each tied to a provider or a service site, with a
 * friendly name, a default flag and a transmission configuration. Each static finder builds a
 * fresh factory on the given ObjectContext and runs a filtered query. The Guid or Guid list is
 * passed as the {0} parameter rather than pasted into the filter text.
 */
using System;
using Neo.Core;
using Neo.Framework;
using System.Collections.Generic;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewSenderDirectAddress : EntityObject
    {
        /// <summary>
        /// Read-only: each get hands the stored string to MessageDataXml.Of to build a
        /// SenderDirectAddressConfiguration, and there is no setter.
        /// </summary>
        public SenderDirectAddressConfiguration AdditionalConfigurationXML { get { return MessageDataXml.Of<SenderDirectAddressConfiguration>(this, GetValue<string>()); } }
        public string DirectAddress { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FriendlyName { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsDefault { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// IsOrganization and IsProvider are ints, not bools, so callers compare them against
        /// numbers.
        /// </summary>
        public int IsOrganization { get { return GetValue<int>(); } set { SetValue(value); } }
        public int IsProvider { get { return GetValue<int>(); } set { SetValue(value); } }
        public int ProviderLicense { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RelSenderDirectAddressUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid TransmissionConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>The direct addresses a provider sends from.</summary>
        public static IEntityObjectList<ViewSenderDirectAddress> FindSenderDirectAddressForProvider(ObjectContext context, Guid providerUid)
        {
            return new ViewSenderDirectAddressFactory(context).Find("ProviderUid = {0}", providerUid);
        }

        /// <summary>The direct addresses a service site sends from.</summary>
        public static IEntityObjectList<ViewSenderDirectAddress> FindSenderDirectAddressForServiceSite(ObjectContext context, Guid serviceSiteUid)
        {
            return new ViewSenderDirectAddressFactory(context).Find("ServiceSiteUid = {0}", serviceSiteUid);
        }

        public static ViewSenderDirectAddress FindViewSenderDirectAddress(ObjectContext context, Guid relSenderDirectAddressUid)
        {
            // FindFirst returns a single row even if several rows share the Uid. The other finders
            // return every match as a list.
            return new ViewSenderDirectAddressFactory(context).FindFirst("RelSenderDirectAddressUid = {0}", relSenderDirectAddressUid);
        }

        public static IEntityObjectList<ViewSenderDirectAddress> FindViewSenderDirectAddressesByUid(ObjectContext context, List<Guid> relSenderDirectAddressUids)
        {
            // The whole list goes in as one IN parameter. For example, three Uids give one query
            // that matches any of the three.
            return new ViewSenderDirectAddressFactory(context).Find("RelSenderDirectAddressUid IN {0}", relSenderDirectAddressUids);
        }
    }

    public class ViewSenderDirectAddressFactory : ObjectFactory<ViewSenderDirectAddress>
    {
        public ViewSenderDirectAddressFactory(ObjectContext context) : base(context) { }
    }
}
