/*
 * Maps a pharmacy row and links it to a MasterPharmacy through MasterPharmacyUid. Its address and
 * three phones are stored as string columns, and each is turned into an object on every read.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListPharmacy : EntityObject
    {
        /// <summary>
        /// Reading calls Address.Of with this entity and the stored string. Writing stores the
        /// string that Address.XmlOf makes from the new value.
        /// </summary>
        public Address Address { get { return Address.Of(this, GetValue<string>()); } set { SetValue(Address.XmlOf(value)); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsFaxOnly { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool MailOrderEnabled { get { return GetValue<bool>(); } set { SetValue(value); } }
        public MasterPharmacy MasterPharmacy { get { return GetRelatedObject<MasterPharmacy>("MasterPharmacyUid"); } set { SetRelatedObject("MasterPharmacyUid", value); } }
        public Guid MasterPharmacyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PharmacyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The three phone slots follow the same pattern and are independent columns; nothing here
        /// orders them or removes duplicates.
        /// </summary>
        public Phone Phone1 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone2 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone3 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
    }

    public class ListPharmacyFactory : ObjectFactory<ListPharmacy>
    {
        public ListPharmacyFactory(ObjectContext context) : base(context) { }
    }
}
