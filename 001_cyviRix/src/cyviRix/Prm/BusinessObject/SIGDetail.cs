using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class SIGDetail : EntityObject
    {
        public string Action { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Comment { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CommentEPrescribe { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Direction { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DirectionEPrescribe { get { return GetValue<string>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string DosageQuantity { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DosageQuantityTrim { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DosageUnit { get { return GetValue<string>(); } set { SetValue(value); } }
        public int Duration { get { return GetValue<int>(); } set { SetValue(value); } }
        public short? DurationNull { get { return GetValue<short?>("Duration"); } set { SetValue(value, "Duration"); } }
        public string Frequency { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsUserDefinedDrug { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime? ItemStartDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public DateTime ItemStopDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid MedicationSIGUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MetaData { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Quantity { get { return GetValue<string>(); } set { SetValue(value); } }
        public string QuantityTrim { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SIGComment { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid SIGDetailUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string SIGString { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SIGText { get { return GetValue<string>(); } set { SetValue(value); } }
        public string XML_SIG { get { return GetValue<string>(); } set { SetValue(value); } }
        public static class DatabaseMetaData { public const string DbTableName = "SIGDetail"; public const string SIGDetailUid = "SIGDetailUid"; public const string Direction = "Direction"; public const string DosageQuantity = "DosageQuantity"; public const string DosageUnit = "DosageUnit"; public const string Quantity = "Quantity"; public const string Frequency = "Frequency"; public const string ItemStartDate = "ItemStartDate"; public const string IsUserDefinedDrug = "IsUserDefinedDrug"; public const string Comment = "Comment"; public const string Duration = "Duration"; }
        public MedicationSIG MedicationSIG { get { return GetRelatedObject<MedicationSIG>("MedicationSIGUid"); } set { SetRelatedObject("MedicationSIGUid", value); } }
    }

    public class SIGDetailFactory : ObjectFactory<SIGDetail>
    {
        public SIGDetailFactory(ObjectContext context) : base(context) { }
    }
}
