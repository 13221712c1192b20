/*
 * Maps a provider view row with two addresses, name parts, an inactive flag, the NPI and the
 * person Uid, with a factory for context-bound lookups. Address1 and Address2 are stored as
 * strings: Address.Of turns them into Address objects on each read, and Address.XmlOf turns them
 * back on write.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewProvider : EntityObject
    {
        public Address Address1 { get { return Address.Of(this, GetValue<string>()); } set { SetValue(Address.XmlOf(value)); } }
        public Address Address2 { get { return Address.Of(this, GetValue<string>()); } set { SetValue(Address.XmlOf(value)); } }
        public string FirstName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FullName { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string InternalName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string LastName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NPI { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// PrimaryKeyValues is kept as a single string rather than split into typed key fields.
        /// </summary>
        public string PrimaryKeyValues { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ViewProviderFactory : ObjectFactory<ViewProvider>
    {
        public ViewProviderFactory(ObjectContext context) : base(context) { }
    }
}
