/*
 * Exposes one drug-and-SIG search row. It carries brand and generic names, display and search
 * text, NDC and RxNorm codes, strength, route, dose form, DEA class, the default SIG and its
 * quantity unit, and start and stop dates. Many numeric ids are exposed only through an int?
 * property ending in Null that reads the named column, and MedId, GenericId and RmId also have
 * plain int twins over the same column. The static helper turns the unit text of a dosing
 * suggestion into a medication unit Uid through ViewFindDispensable.GetUnit.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewSearchDrugsAndSigs : EntityObject
    {
        public string ClassDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// ClassIDNull has no plain int twin, so the class id is only ever read as int?. The same
        /// holds for GCNSeqNo, GenericMnId, GenericRmId, Hicl and MnId.
        /// </summary>
        public int? ClassIDNull { get { return GetValue<int?>("ClassID"); } set { SetValue(value, "ClassID"); } }
        public Guid DefaultSigQtyUomUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string DescDisplay { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DescSearch { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid DispensableUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string DoseForm { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DrugName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DrugTypeDesc { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ERxStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string FederalDEAClassCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public int? GCNSeqNoNull { get { return GetValue<int?>("GCNSeqNo"); } set { SetValue(value, "GCNSeqNo"); } }
        public string GenericDescDisplay { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid GenericDispensableUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string GenericDrugName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// GenericId and GenericIdNull both read the GenericId column. For a stored 0 both give 0,
        /// while for a missing value only GenericIdNull can report null.
        /// </summary>
        public int GenericId { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? GenericIdNull { get { return GetValue<int?>("GenericId"); } set { SetValue(value, "GenericId"); } }
        public int? GenericMnIdNull { get { return GetValue<int?>("GenericMnId"); } set { SetValue(value, "GenericMnId"); } }
        public string GenericNdc { get { return GetValue<string>(); } set { SetValue(value); } }
        public int? GenericRmIdNull { get { return GetValue<int?>("GenericRmId"); } set { SetValue(value, "GenericRmId"); } }
        public string GenericRxNormCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string GenericRxNormQualifier { get { return GetValue<string>(); } set { SetValue(value); } }
        public int? HiclNull { get { return GetValue<int?>("Hicl"); } set { SetValue(value, "Hicl"); } }
        public bool IsInactiveOrObsolete { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// MedId with MedIdNull, and RmId with RmIdNull, follow the same pairing: one column,
        /// exposed once as int and once as int?.
        /// </summary>
        public int MedId { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? MedIdNull { get { return GetValue<int?>("MedId"); } set { SetValue(value, "MedId"); } }
        public int? MnIdNull { get { return GetValue<int?>("MnId"); } set { SetValue(value, "MnId"); } }
        public string Ndc { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PKUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ProviderDefaultSIGName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid RelPatientMedicationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int RmId { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? RmIdNull { get { return GetValue<int?>("RmId"); } set { SetValue(value, "RmId"); } }
        public string Route { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RxNormCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RxNormQualifier { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid SigId { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SigQuantityUnitOfMeasureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string SigText { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// SourceType is a raw int with no enum in this class, so callers interpret its values.
        /// </summary>
        public int SourceType { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// StartDate and StopDate are non-nullable DateTime, so an open-ended entry has no null to
        /// show through these properties.
        /// </summary>
        public DateTime StartDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime StopDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Strength { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StrengthUnits { get { return GetValue<string>(); } set { SetValue(value); } }

        /// <summary>The medication unit of a dosing suggestion's unit text (Guid.Empty when unknown).</summary>
        public static Guid MedicationUnitUid_SearchDosingSuggestion(string unitText)
        {
            // Only a null Uid on GetUnit's result is replaced by Guid.Empty. The result itself is
            // dereferenced directly, so GetUnit must return an object for every unitText passed
            // in.
            return ViewFindDispensable.GetUnit(unitText).Uid ?? Guid.Empty;
        }
    }

    public class ViewSearchDrugsAndSigsFactory : ObjectFactory<ViewSearchDrugsAndSigs>
    {
        public ViewSearchDrugsAndSigsFactory(ObjectContext context) : base(context) { }
    }
}
