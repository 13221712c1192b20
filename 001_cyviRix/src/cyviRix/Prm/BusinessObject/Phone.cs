using System;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// One phone of an entity, kept as XML in the entity's column of that name (Person.Phone1, MessageTC.Phone, ...):
    /// &lt;Phone PhoneNumber="..." PhoneType="..." PhoneTypeUid="..." SmsEnabledDefault="..."/&gt;. Not a table: a live
    /// view of the owner's column, so what is set here is written to the owner's row. Entities declare it as
    /// <c>public Phone Phone1 { get { return Phone.Of(this, GetValue&lt;string&gt;()); } set { SetValue(Phone.XmlOf(value)); } }</c>.
    /// </summary>
    public class Phone
    {
        public static class DatabaseMetaData { public const string DbTableName = "Phone"; public const string PhoneNumber = "PhoneNumber"; public const string PhoneType = "PhoneType"; public const string PhoneTypeUid = "PhoneTypeUid"; }

        readonly IEntityObject owner;
        readonly string column;

        public Phone(IEntityObject owner, string column)
        {
            this.owner = owner;
            this.column = column;
        }

        /// <summary>The phone in the column named after the calling property; <paramref name="xml"/> is the column read through GetValue, which lets the entity map see the column.</summary>
        public static Phone Of(IEntityObject owner, string xml, [CallerMemberName] string column = null)
        {
            return new Phone(owner, column);
        }

        /// <summary>The XML to store for <paramref name="phone"/> (null clears the column).</summary>
        public static string XmlOf(Phone phone)
        {
            return phone == null ? null : phone.Xml;
        }

        /// <summary>The owner's context.</summary>
        public ObjectContext Context { get { return owner.Context; } }

        /// <summary>The owner's column as it stands, null when empty.</summary>
        public string Xml
        {
            get
            {
                var value = owner.Row[column];
                return value == DBNull.Value || string.IsNullOrEmpty((string)value) ? null : (string)value;
            }
            private set { owner.Row[column] = (object)value ?? DBNull.Value; }
        }

        public string PhoneNumber { get { return Get(DatabaseMetaData.PhoneNumber); } set { Set(DatabaseMetaData.PhoneNumber, value); } }
        public string PhoneType { get { return Get(DatabaseMetaData.PhoneType); } set { Set(DatabaseMetaData.PhoneType, value); } }
        public Guid PhoneTypeUid { get { Guid uid; return Guid.TryParse(Get(DatabaseMetaData.PhoneTypeUid), out uid) ? uid : Guid.Empty; } set { Set(DatabaseMetaData.PhoneTypeUid, value == Guid.Empty ? null : value.ToString()); } }
        public bool SmsEnabledDefault { get { return Get("SmsEnabledDefault") == "true"; } set { Set("SmsEnabledDefault", value ? "true" : null); } }

        /// <summary>The number (null for no phone).</summary>
        public static implicit operator string(Phone phone)
        {
            return phone == null ? null : phone.PhoneNumber;
        }

        /// <summary>No number.</summary>
        public bool IsEmpty { get { return string.IsNullOrWhiteSpace(PhoneNumber); } }

        /// <summary>A number and its type.</summary>
        public bool IsComplete { get { return !IsEmpty && PhoneTypeUid != Guid.Empty; } }

        public bool IsSmsEnabled()
        {
            return SmsEnabledDefault;
        }

        /// <summary>Takes the type's name, key and SMS default.</summary>
        public void SetPhoneType(ListPhoneType phoneType)
        {
            PhoneType = phoneType == null ? null : phoneType.Name;
            PhoneTypeUid = phoneType == null ? Guid.Empty : phoneType.PhoneTypeUid;
            SmsEnabledDefault = phoneType != null && phoneType.SmsEnabledDefault;
        }

        public void CopyFrom(Phone source)
        {
            Xml = XmlOf(source);
        }

        /// <summary>Copies this phone into <paramref name="target"/> and returns it.</summary>
        public Phone AssignToPhone(Phone target)
        {
            target.CopyFrom(this);
            return target;
        }

        /// <summary>Clears the owner's column.</summary>
        public void Delete()
        {
            Xml = null;
        }

        string Get(string attribute)
        {
            var xml = Xml;
            var value = xml == null ? null : XElement.Parse(xml).Attribute(attribute);
            return value == null ? null : value.Value;
        }

        void Set(string attribute, string value)
        {
            var xml = Xml;
            var element = xml == null ? new XElement(DatabaseMetaData.DbTableName) : XElement.Parse(xml);
            element.SetAttributeValue(attribute, string.IsNullOrEmpty(value) ? null : value);
            Xml = element.HasAttributes ? element.ToString(SaveOptions.DisableFormatting) : null;
        }
    }
}
