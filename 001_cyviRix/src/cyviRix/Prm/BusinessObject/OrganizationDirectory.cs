/*
 * Describes one organization directory entry as a Neo entity: identifiers, names, contact data, an
 * active time window and flags, each backed by a stored field. Address and the eight phone
 * properties are structured values kept as strings. They are built from that string on read and
 * turned back into a string on write. The two XmlString properties are kept as raw strings with no
 * conversion. OrganizationDirectoryFactory creates and loads entries within an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class OrganizationDirectory : EntityObject
    {
        public Guid OrganizationDirectoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// ActiveStartTime and ActiveEndTime are plain values; nothing in this class checks their
        /// order or compares them with the current time.
        /// </summary>
        public DateTime ActiveEndTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime ActiveStartTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Each read builds the value again from the stored string through Address.Of, which also
        /// receives this entity. A write stores whatever Address.XmlOf returns for the given value.
        /// </summary>
        public Address Address { get { return Address.Of(this, GetValue<string>()); } set { SetValue(Address.XmlOf(value)); } }
        public int BINLocationNumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public string CrossStreet { get { return GetValue<string>(); } set { SetValue(value); } }
        public int DEANumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DefaultLocationServiceLevel { get { return GetValue<int>(); } set { SetValue(value); } }
        public string DirectAddress { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Email { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FileID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string InStoreNCPDPID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Inactive is a flag of its own; this class never derives it from the active time window.
        /// </summary>
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid IntegrationPartnerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int MedicaidNumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public int MedicareNumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public string MutuallyDefined { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NAICCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NCPDPID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NPI { get { return GetValue<string>(); } set { SetValue(value); } }
        public string OrganizationID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string OrganizationName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// OrganizationType is a plain int, and no enumeration of its values is declared here.
        /// </summary>
        public int OrganizationType { get { return GetValue<int>(); } set { SetValue(value); } }
        public int PPONumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ParentOrganizationID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PayerID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Phone1 to Phone8 follow the Address pattern, each over its own stored field, with
        /// Phone.Of on read and Phone.XmlOf on write.
        /// </summary>
        public Phone Phone1 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone2 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone3 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone4 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone5 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone6 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone7 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone8 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public string PriorAuthorization { get { return GetValue<string>(); } set { SetValue(value); } }
        public int PromotionNumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public string SecondaryCoverage { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Kept as a raw string, unlike Address and the phones; parsing it is left to the caller.
        /// The same holds for SpecialtyTypeXmlString.
        /// </summary>
        public string ServiceLevelXmlString { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string SocialSecurity { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SpecialtyTypeXmlString { get { return GetValue<string>(); } set { SetValue(value); } }
        public int StateLicenseNumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public int StoreNumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Testflag { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool UseCases { get { return GetValue<bool>(); } set { SetValue(value); } }
    }

    public class OrganizationDirectoryFactory : ObjectFactory<OrganizationDirectory>
    {
        public OrganizationDirectoryFactory(ObjectContext context) : base(context) { }
    }
}
