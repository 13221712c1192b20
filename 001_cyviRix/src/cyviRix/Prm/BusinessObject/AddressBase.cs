using System;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// One address of an entity, kept as XML in the entity's column of that name (Person.Address1, Corporation.Address, ...):
    /// &lt;Address Address1="..." Address2="..." City="..." State="..." Zip="..." Country="..." CountyCode="..." CountyName="..."/&gt;.
    /// Not a table: a live view of the owner's column (as <see cref="Phone"/>), so what is set here is written to the owner's row.
    /// Entities declare it as <c>public Address Address1 { get { return Address.Of(this, GetValue&lt;string&gt;()); } set { SetValue(Address.XmlOf(value)); } }</c>.
    /// </summary>
    public abstract class AddressBase
    {
        public static class ColumnNames { public const string InactiveDate = "InactiveDate"; public const string IsCurrentHistoryRow = "IsCurrentHistoryRow"; public const string IsDelete = "IsDelete"; }
        public static class DatabaseMetaData { public const string DbTableName = "Address"; public const string Address1 = "Address1"; public const string Address2 = "Address2"; public const string City = "City"; public const string State = "State"; public const string Zip = "Zip"; public const string Country = "Country"; }
        /// <summary>The name of the owner column an address is stored under by default.</summary>
        public const string RootName = "Address";

        readonly IEntityObject owner;
        readonly string column;

        protected AddressBase(IEntityObject owner, string column)
        {
            this.owner = owner;
            this.column = column;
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
            protected set { owner.Row[column] = (object)value ?? DBNull.Value; }
        }

        public string Address1 { get { return Get(); } set { Set(value); } }
        public string Address2 { get { return Get(); } set { Set(value); } }
        public string City { get { return Get(); } set { Set(value); } }
        public string State { get { return Get(); } set { Set(value); } }
        public string Zip { get { return Get(); } set { Set(value); } }
        public string Country { get { return Get(); } set { Set(value); } }
        public string CountyCode { get { return Get(); } set { Set(value); } }
        public string CountyName { get { return Get(); } set { Set(value); } }

        /// <summary>The street lines, one a line.</summary>
        public string AddressString { get { return Join(Environment.NewLine, Address1, Address2); } }
        /// <summary>"City, State Zip".</summary>
        public string CityStateZipString { get { return Join(" ", Join(", ", City, State), Zip); } }
        /// <summary>Street lines and city line, one a line.</summary>
        public string FullAddress { get { return Join(Environment.NewLine, AddressString, CityStateZipString); } }
        public string FullAddressSingleLine { get { return Join(", ", Address1, Address2, CityStateZipString); } }
        /// <summary>No street, city, state or zip.</summary>
        public bool IsEmpty { get { return string.IsNullOrWhiteSpace(Address1 + Address2 + City + State + Zip); } }

        /// <summary>A part by its property name (as the owner's GetProperty).</summary>
        public object GetProperty(string propertyName)
        {
            var prop = GetType().GetProperty(propertyName);
            return prop == null ? null : prop.GetValue(this, null);
        }

        static string Join(string separator, params string[] parts)
        {
            return string.Join(separator, Array.FindAll(parts, p => !string.IsNullOrWhiteSpace(p)));
        }

        string Get([CallerMemberName] string attribute = null)
        {
            var xml = Xml;
            var value = xml == null ? null : XElement.Parse(xml).Attribute(attribute);
            return value == null ? null : value.Value;
        }

        void Set(string value, [CallerMemberName] string attribute = null)
        {
            var xml = Xml;
            var element = xml == null ? new XElement(DatabaseMetaData.DbTableName) : XElement.Parse(xml);
            element.SetAttributeValue(attribute, value);
            Xml = element.HasAttributes ? element.ToString(SaveOptions.DisableFormatting) : null;
        }
    }
}
