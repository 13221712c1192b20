/*
 * Stores plug-in settings as name and value text pairs, each row tied to a claim clearing house by
 * its Uid; PlugInSettingsFactory reads them from an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PlugInSettings : EntityObject
    {
        public Guid PlugInSettingsUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ClaimClearingHouseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Name and Value are free text, and nothing here keeps names unique per clearing house.
        /// </summary>
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Value { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class PlugInSettingsFactory : ObjectFactory<PlugInSettings>
    {
        public PlugInSettingsFactory(ObjectContext context) : base(context) { }
    }
}
