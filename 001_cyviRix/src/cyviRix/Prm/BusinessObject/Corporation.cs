/*
 * Maps a corporation with its name and notes, two email addresses, primary and secondary contacts,
 * an external identifier and a user-defined number, plus one address and four phones stored as
 * strings. A factory creates and loads corporations in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Corporation : EntityObject
    {
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// The column holds a string. The getter passes it, with this entity, to Address.Of, and
        /// the setter stores the string Address.XmlOf returns, so the stored text must stay in the
        /// form those two methods exchange.
        /// </summary>
        public Address Address { get { return Address.Of(this, GetValue<string>()); } set { SetValue(Address.XmlOf(value)); } }
        public string CorpNotes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid CorporationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Email1 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Email2 { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Phone1 to Phone4 each use their own column with the same Phone.Of and Phone.XmlOf
        /// conversion that Address uses.
        /// </summary>
        public Phone Phone1 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone2 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone3 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone4 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public string PrimaryContact { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SecondaryContact { get { return GetValue<string>(); } set { SetValue(value); } }
        public int UserDefined { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class CorporationFactory : ObjectFactory<Corporation>
    {
        public CorporationFactory(ObjectContext context) : base(context) { }
    }
}
