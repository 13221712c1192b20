using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class AddressBase : EntityObject
    {
        public string Address1 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Address2 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string AddressString { get { return GetValue<string>(); } set { SetValue(value); } }
        public string City { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CityStateZipString { get { return GetValue<string>(); } set { SetValue(value); } }
        public static class ColumnNames { public const string InactiveDate = "InactiveDate"; public const string IsCurrentHistoryRow = "IsCurrentHistoryRow"; public const string IsDelete = "IsDelete"; }
        public string Country { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CountyCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CountyName { get { return GetValue<string>(); } set { SetValue(value); } }
        public static class DatabaseMetaData { public const string DbTableName = "Address"; public const string Address1 = "Address1"; public const string Address2 = "Address2"; public const string City = "City"; public const string State = "State"; public const string Zip = "Zip"; public const string Country = "Country"; }
        /// <summary>The name of the owner column an address is stored under by default.</summary>
        public const string RootName = "Address";
        public string State { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Zip { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FullAddress { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FullAddressSingleLine { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsEmpty { get { return GetValue<bool>(); } set { SetValue(value); } }
    }
}
