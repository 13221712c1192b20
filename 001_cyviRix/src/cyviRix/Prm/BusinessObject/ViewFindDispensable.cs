/*
 * Entity object for a dispensable drug row, plus static helpers that turn dose-form text into
 * medication units and drug type descriptions into indicators. A table maps lowercase words to a
 * medication unit uid, its name and an optional SIG quantity unit. DoseFormUnit picks the first
 * row with a word found in the lowercased text, and GetUnit, GetDosageUnit, GetMedicationUnitUid
 * and GetUnitOfMeasure all read that one match. The Drops, Spray and Puffs rows carry no SIG unit,
 * so GetUnitOfMeasure gives null for them.
 */
using System;
using Neo.Core;
using Neo.Framework;
using System.Linq;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindDispensable : EntityObject
    {
        public string ClassDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Each Key constant spells its property's name as a string, so a rename must change both.
        /// DispensableUid, DrugTypeDesc, Inactive, RMID and UserDefined have no Key constant.
        /// </summary>
        public const string ClassDescriptionKey = "ClassDescription";
        public int ClassID { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string ClassIDKey = "ClassID";
        /// <summary>
        /// Null twins such as ClassIDNull name their column explicitly and read it as int?, so a
        /// missing ClassID, GCNSeqNo, HICL, MNID or RMID can be seen as null.
        /// </summary>
        public int? ClassIDNull { get { return GetValue<int?>("ClassID"); } set { SetValue(value, "ClassID"); } }
        public Guid ClassUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public const string ClassUidKey = "ClassUid";
        public string DescDisplay { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string DescDisplayKey = "DescDisplay";
        public Guid DispensableUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string DoseForm { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string DoseFormKey = "DoseForm";
        public string DrugName { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string DrugNameKey = "DrugName";
        public string DrugTypeDesc { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string ExternalIDKey = "ExternalID";
        public string FederalDEAClassCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string FederalDEAClassCodeKey = "FederalDEAClassCode";
        public int GCNSeqNo { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string GCNSeqNoKey = "GCNSeqNo";
        public int? GCNSeqNoNull { get { return GetValue<int?>("GCNSeqNo"); } set { SetValue(value, "GCNSeqNo"); } }
        public string GenericDrugName { get { return GetValue<string>(); } set { SetValue(value); } }
        public int GenericDrugNameID { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string GenericDrugNameIDKey = "GenericDrugNameID";
        public const string GenericDrugNameKey = "GenericDrugName";
        public int HICL { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string HICLKey = "HICL";
        public int? HICLNull { get { return GetValue<int?>("HICL"); } set { SetValue(value, "HICL"); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int MEDID { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string MEDIDKey = "MEDID";
        public int MNID { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string MNIDKey = "MNID";
        public int? MNIDNull { get { return GetValue<int?>("MNID"); } set { SetValue(value, "MNID"); } }
        public string NDC { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string NDCKey = "NDC";
        public string NameTypeCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string NameTypeCodeKey = "NameTypeCode";
        public int RMID { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? RMIDNull { get { return GetValue<int?>("RMID"); } set { SetValue(value, "RMID"); } }
        public string RXNORMCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string RXNORMCodeKey = "RXNORMCode";
        public string RXNORMQualifier { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string RXNORMQualifierKey = "RXNORMQualifier";
        public string Route { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string RouteKey = "Route";
        public string StatusCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string StatusCodeKey = "StatusCode";
        public string Strength { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string StrengthKey = "Strength";
        public string StrengthUnits { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string StrengthUnitsKey = "StrengthUnits";
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }

        /// <summary>
        /// In this file both enums come only from drugTypeDesc text, through AKAIndicator and
        /// EPrescribeIndicator. Because Yes is 0, it is the default value of
        /// EPrescribeIndicatorEnum.
        /// </summary>
        public enum AKAIndicatorEnum { None = 0, AKA = 1 }
        public enum EPrescribeIndicatorEnum { Yes = 0, NDCRequired = 1 }

        /// <summary>A medication unit: its list uid and name.</summary>
        public class UnitDto
        {
            /// <summary>
            /// Uid is nullable, and both members stay null when GetUnit finds no row, so callers
            /// check Uid before using it.
            /// </summary>
            public Guid? Uid { get; set; }
            public string Name { get; set; }
        }

        /// <summary>Words of a dose form -> medication unit, its name and the SIG quantity unit of measure.</summary>
        static readonly Tuple<string[], Guid, string, Guid?>[] DoseFormUnits =
        {
            Tuple.Create(new[] { "tablet" }, SystemGuid.MedicationUnit_Tablets, "Tablets", (Guid?)SystemGuid.SIGQtyUOM_Tablet),
            Tuple.Create(new[] { "capsule" }, SystemGuid.MedicationUnit_Capsules, "Capsules", (Guid?)SystemGuid.SIGQtyUOM_Capsule),
            Tuple.Create(new[] { "suppositor" }, SystemGuid.MedicationUnit_Suppository, "Suppository", (Guid?)SystemGuid.SIGQtyUOM_Suppository),
            Tuple.Create(new[] { "cream", "ointment", "gel", "powder", "gram" }, SystemGuid.MedicationUnit_Grams, "Grams", (Guid?)SystemGuid.SIGQtyUOM_Gram),
            Tuple.Create(new[] { "solution", "suspension", "syrup", "liquid", "elixir", "milliliter" }, SystemGuid.MedicationUnit_Milliliters, "Milliliters", (Guid?)SystemGuid.SIGQtyUOM_Milliliter),
            Tuple.Create(new[] { "drop" }, SystemGuid.MedicationUnit_Drops, "Drops", (Guid?)null),
            Tuple.Create(new[] { "spray" }, SystemGuid.MedicationUnit_Spray, "Spray", (Guid?)null),
            Tuple.Create(new[] { "inhal", "aerosol", "puff" }, SystemGuid.MedicationUnit_Puffs, "Puffs", (Guid?)null),
        };

        /// <summary>
        /// Returns the first DoseFormUnits row holding a word that occurs in the dose form, or
        /// null. Row order decides overlaps: "Suspension, Drops" contains "suspension" from the
        /// Milliliters row, which is tried before the Drops row, so it yields Milliliters.
        /// </summary>
        static Tuple<string[], Guid, string, Guid?> DoseFormUnit(string doseForm)
        {
            // Null becomes empty text, which contains none of the table's words, so a null dose
            // form gives null instead of throwing. Lowering the case makes the match
            // case-insensitive against the lowercase words.
            string form = (doseForm ?? "").ToLowerInvariant();
            // form.Contains is an ordinal substring test, so "tablet" also matches "Tablets" or
            // "Tablet, Chewable".
            return DoseFormUnits.FirstOrDefault(u => u.Item1.Any(form.Contains));
        }

        /// <summary>The medication unit a dose form is dosed in (empty when unknown).</summary>
        public static UnitDto GetUnit(string doseForm)
        {
            var unit = DoseFormUnit(doseForm);
            // With no match the DTO is returned empty rather than null, so callers can read Uid
            // and Name without checking the DTO itself for null.
            return unit == null ? new UnitDto() : new UnitDto { Uid = unit.Item2, Name = unit.Item3 };
        }

        /// <summary>
        /// Reads only drug.DoseForm, so drug must not be null; the result follows the same
        /// first-match rule.
        /// </summary>
        public static UnitDto GetDosageUnit(ViewSearchDrugsAndSigs drug) { return GetUnit(drug.DoseForm); }

        /// <summary>
        /// The unit-of-measure text goes through the dose-form word match, which also works for
        /// unit names. "Tablets" contains "tablet" and "Milliliters" contains "milliliter", so each
        /// name in the table maps back to its own uid, and unmatched text gives null.
        /// </summary>
        public static Guid? GetMedicationUnitUid(string dosageUnitOfMeasure) { return GetUnit(dosageUnitOfMeasure).Uid; }

        /// <summary>The SIG quantity unit of measure of a dose form, or null.</summary>
        public static Guid? GetUnitOfMeasure(string doseForm) { return DoseFormUnit(doseForm)?.Item4; }

        /// <summary>AKA when the drug type description names an alternate (AKA) name.</summary>
        public static AKAIndicatorEnum AKAIndicator(string drugTypeDesc)
        {
            // The match is case-insensitive, so "Aka name" and "AKA" both give AKA; null, or text
            // without those letters, gives None.
            return drugTypeDesc != null && drugTypeDesc.IndexOf("AKA", StringComparison.OrdinalIgnoreCase) >= 0 ? AKAIndicatorEnum.AKA : AKAIndicatorEnum.None;
        }

        /// <summary>NDCRequired when the drug type description says an NDC is required for e-prescribing.</summary>
        public static EPrescribeIndicatorEnum EPrescribeIndicator(string drugTypeDesc)
        {
            // Unlike AKAIndicator, this match is ordinal and case-sensitive, so "ndc required"
            // gives Yes; null also gives Yes.
            return drugTypeDesc != null && drugTypeDesc.Contains("NDC Required") ? EPrescribeIndicatorEnum.NDCRequired : EPrescribeIndicatorEnum.Yes;
        }
    }

    public class ViewFindDispensableFactory : ObjectFactory<ViewFindDispensable>
    {
        public ViewFindDispensableFactory(ObjectContext context) : base(context) { }
    }
}
