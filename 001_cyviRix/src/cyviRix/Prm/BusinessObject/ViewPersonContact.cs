/*
 * Exposes a person-contact view row with a full name, a relationship and four phone slots. Each
 * phone is stored as a string. On read, that string goes to Phone.Of together with this entity; on
 * write, the string that Phone.XmlOf makes from the given Phone is stored.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewPersonContact : EntityObject
    {
        public string FullName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PersonContactUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Phone Phone1 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone2 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone3 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public Phone Phone4 { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        public string Relationship { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
