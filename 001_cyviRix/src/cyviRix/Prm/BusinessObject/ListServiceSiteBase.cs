/*
 * Holds the shared fields of a service site: names, e-mail senders, four phones, an address, a
 * type link and flags. Address and the phones are kept as strings in storage. Every read turns
 * them into objects with Of, and every write turns them back into strings with XmlOf. The class is
 * abstract and has no factory; ListServiceSite is the concrete type that gets one.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class ListServiceSiteBase : EntityObject
    {
        /// <summary>
        /// The default sender pair is stored separately from FromEmail and FromName, and nothing
        /// here falls back from one pair to the other.
        /// </summary>
        public string DefaultFromEmail { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DefaultFromName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FromEmail { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FromName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Each read builds an Address from the stored string through Address.Of, which is also
        /// given this entity. The setter stores the string that Address.XmlOf returns.
        /// </summary>
        public Address Address { get { return Address.Of(this, GetValue<string>()); } set { SetValue(Address.XmlOf(value)); } }
        public string Email1 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Email2 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid FinancialCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string FormalName { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool InternalSite { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// The four phone slots are independent, and each is stored and rebuilt like Address,
        /// through Phone.XmlOf and Phone.Of.
        /// </summary>
        public Phone Phone1 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone2 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone3 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone4 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        /// <summary>
        /// The type is looked up by the name "ServiceSiteTypeUid", which must stay equal to the
        /// Guid property below.
        /// </summary>
        public ListServiceSiteType ServiceSiteType { get { return GetRelatedObject<ListServiceSiteType>("ServiceSiteTypeUid"); } set { SetRelatedObject("ServiceSiteTypeUid", value); } }
        public Guid ServiceSiteTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The constant equals the ServiceSiteUid property name, for code that needs the key's name
        /// as a string.
        /// </summary>
        public static class DatabaseMetaData { public const string ServiceSiteUid = "ServiceSiteUid"; }
    }
}
