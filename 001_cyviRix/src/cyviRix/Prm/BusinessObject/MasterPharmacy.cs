/*
 * Maps a master pharmacy directory row and turns it into two other shapes: a practice-level
 * ListPharmacy row through CreateListPharmacy, and a pharmacy element for an outgoing eRx
 * XmlDocument through CreatePharmacyERxNode. Address, the first three phones and the specialty
 * type are typed wrappers over stored strings, while phones four to eight stay raw strings.
 * Whether the pharmacy takes electronic prescriptions comes from a bit of ServiceLevelCode,
 * checked through its nullable twin. The factory is built on an ObjectContext.
 */
using System;
using System.Xml;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MasterPharmacy : EntityObject
    {
        /// <summary>
        /// CreateListPharmacy copies this key into the new row, and CreatePharmacyERxNode writes it
        /// as the uid attribute.
        /// </summary>
        public Guid MasterPharmacyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Stored as one string. The setter stores Address.XmlOf of the value, and the getter runs
        /// Address.Of with this entity on every read.
        /// </summary>
        public Address Address { get { return Address.Of(this, GetValue<string>()); } set { SetValue(Address.XmlOf(value)); } }
        /// <summary>
        /// An int column, as are DEANumber, MedicaidNumber, MedicareNumber, PPONumber,
        /// PromotionNumber and StateLicenseNumber, while identifiers such as NPI, HIN and
        /// PharmacyID are strings.
        /// </summary>
        public int BINLocationNumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public string CrossStreet { get { return GetValue<string>(); } set { SetValue(value); } }
        public int DEANumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Email { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FileID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string HIN { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// GetIsEpcsEnabled returns this flag unchanged.
        /// </summary>
        public bool IsEPCSPharmacy { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsFaxOnly { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Returns the ListPharmacy rows whose MasterPharmacyUid is this key. Rows made by
        /// CreateListPharmacy carry that key.
        /// </summary>
        public IEntityObjectList<ListPharmacy> ListPharmacyMasterPharmacy { get { return GetRelatedObjects<ListPharmacy>("MasterPharmacyUid"); } }
        public bool MailOrderEnabled { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int MedicaidNumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public int MedicareNumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public string MutuallyDefined { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NAICCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NPI { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public int PPONumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public string PayerID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Gives the related clearinghouse on the PharmacyClearinghouseUid key, which the next
        /// property exposes as a raw Guid.
        /// </summary>
        public ListPharmacyClearinghouse PharmacyClearinghouse { get { return GetRelatedObject<ListPharmacyClearinghouse>("PharmacyClearinghouseUid"); } set { SetRelatedObject("PharmacyClearinghouseUid", value); } }
        public Guid PharmacyClearinghouseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string PharmacyID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Phones 1 to 3 are Phone wrappers over stored strings, built the same way as Address.
        /// CreateListPharmacy copies only these three, and CreatePharmacyERxNode sends only
        /// Phone1's number.
        /// </summary>
        public Phone Phone1 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        /// <summary>
        /// Phone1SMSFromXML, and the SMS, number and type strings for phones 4 to 8 below, are
        /// plain strings with no Phone wrapper, so nothing here converts them.
        /// </summary>
        public string Phone1SMSFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public Phone Phone2 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public string Phone2SMSFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public Phone Phone3 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public string Phone3SMSFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone4NumberFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone4SMSFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone4TypeFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone5NumberFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone5SMSFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone5TypeFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone6NumberFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone6SMSFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone6TypeFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone7NumberFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone7SMSFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone7TypeFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone8NumberFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone8SMSFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone8TypeFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PriorAuthorization { get { return GetValue<string>(); } set { SetValue(value); } }
        public int PromotionNumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public string SecondaryCoverage { get { return GetValue<string>(); } set { SetValue(value); } }
        public int ServiceLevelCode { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// Names the ServiceLevelCode column explicitly and reads it as int?.
        /// ConfiguredForEPrescribing first requires HasValue, then masks ServiceLevelCode with 1: a
        /// code of 5 (binary 101) gives 1 and passes, 4 gives 0 and fails, and an unset code fails
        /// before the mask is applied.
        /// </summary>
        public int? ServiceLevelCodeNull { get { return GetValue<int?>("ServiceLevelCode"); } set { SetValue(value, "ServiceLevelCode"); } }
        public string SocialSecurity { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SpecialtyID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Parsed with DirectorySpecialtyType.Parse on each get and stored through ToString. The ?.
        /// makes assigning null store null instead of throwing.
        /// </summary>
        public DirectorySpecialtyType SpecialtyTypeXML { get { return DirectorySpecialtyType.Parse(GetValue<string>()); } set { SetValue(value?.ToString()); } }
        public int StateLicenseNumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public string VersionFromXML { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Column names as strings, each equal to its own identifier. For example, ServiceLevelCode
        /// holds the same text that ServiceLevelCodeNull passes to GetValue and SetValue.
        /// </summary>
        public static class DatabaseMetaData { public const string BINLocationNumber = "BINLocationNumber"; public const string CrossStreet = "CrossStreet"; public const string DEANumber = "DEANumber"; public const string Email = "Email"; public const string FileID = "FileID"; public const string HIN = "HIN"; public const string MasterPharmacyUid = "MasterPharmacyUid"; public const string MedicaidNumber = "MedicaidNumber"; public const string MedicareNumber = "MedicareNumber"; public const string MutuallyDefined = "MutuallyDefined"; public const string NAICCode = "NAICCode"; public const string NPI = "NPI"; public const string Name = "Name"; public const string PPONumber = "PPONumber"; public const string PayerID = "PayerID"; public const string PharmacyClearinghouseUid = "PharmacyClearinghouseUid"; public const string PharmacyID = "PharmacyID"; public const string PriorAuthorization = "PriorAuthorization"; public const string PromotionNumber = "PromotionNumber"; public const string SecondaryCoverage = "SecondaryCoverage"; public const string ServiceLevelCode = "ServiceLevelCode"; public const string SocialSecurity = "SocialSecurity"; public const string SpecialtyID = "SpecialtyID"; public const string StateLicenseNumber = "StateLicenseNumber"; public const string eRxVersion = "eRxVersion"; }
        /// <summary>Bit 1 of the service level: the pharmacy takes NewRx.</summary>
        public bool ConfiguredForEPrescribing() { return ServiceLevelCodeNull.HasValue && (1 & ServiceLevelCode) == 1; }
        /// <summary>
        /// A plain read of the IsEPCSPharmacy column; no service-level bit is consulted.
        /// </summary>
        public bool GetIsEpcsEnabled() { return IsEPCSPharmacy; }
        /// <summary>No limit on sig directions for any pharmacy for now (as PrescribeService.SigDirectionsMax).</summary>
        public int SigDirectionsMaxLength() { return 1000; }

        /// <summary>A practice pharmacy row for this master pharmacy, with its name, address and phones.</summary>
        public ListPharmacy CreateListPharmacy(ObjectContext context)
        {
            // The row is created in the context passed in, which need not be this pharmacy's own,
            // and nothing here saves it.
            ListPharmacy pharmacy = context.CreateObject<ListPharmacy>();
            // Sets the key that ListPharmacyMasterPharmacy filters on, which ties the new row back
            // to this master pharmacy.
            pharmacy.MasterPharmacyUid = MasterPharmacyUid;
            pharmacy.Name = Name;
            // Address is assigned whole, while the phones below are copied with CopyFrom into the
            // Phone objects the new row already returns.
            pharmacy.Address = Address;
            // Only phones 1 to 3 carry over. The raw phone 4 to 8 strings and columns such as NPI,
            // Email and PharmacyID stay on the master row only.
            pharmacy.Phone1.CopyFrom(Phone1);
            pharmacy.Phone2.CopyFrom(Phone2);
            pharmacy.Phone3.CopyFrom(Phone3);
            // The row is returned unsaved and still belongs to the given context.
            return pharmacy;
        }

        /// <summary>The &lt;pharmacy&gt; node of an outgoing eRx message.</summary>
        public XmlElement CreatePharmacyERxNode(XmlDocument doc)
        {
            // CreateElement only makes a node owned by doc, so the caller has to append it where
            // it belongs in the message.
            XmlElement node = doc.CreateElement("pharmacy");
            // Guid.ToString gives the default hyphenated form of 32 hex digits.
            node.SetAttribute("uid", MasterPharmacyUid.ToString());
            // The NCPDPID attribute takes its value from PharmacyID.
            node.SetAttribute("NCPDPID", PharmacyID);
            node.SetAttribute("NPI", NPI);
            node.SetAttribute("storeName", Name);
            // Only Phone1's number is sent, so phones 2 and 3 never reach the message.
            node.SetAttribute("phone", Phone1.PhoneNumber);
            node.SetAttribute("email", Email);
            return node;
        }
    }

    public class MasterPharmacyFactory : ObjectFactory<MasterPharmacy>
    {
        public MasterPharmacyFactory(ObjectContext context) : base(context) { }
    }
}
