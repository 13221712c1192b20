/*
 * Maps a medication unit row through the EntityObject base, with a factory bound to an
 * ObjectContext. It also carries the static ImperialUnits array, which is shared by every instance
 * and not tied to any row.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMedicationUnit : EntityObject
    {
        public Guid ListMedicationUnitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable, unlike the ListMedicationUnitUid key above, so it may hold no value, and code
        /// that reads it must handle null.
        /// </summary>
        public Guid? MedicationUnitUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public string NCItCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>Units of the imperial system, withheld where the user's settings don't allow them in prescriptions.</summary>
        public static readonly Guid[] ImperialUnits = { SystemGuid.MedicationUnit_Oz };
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PatientInstructions { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// PrescriptionText, PatientInstructions and ProfessionalInstructions are separate
        /// free-text columns, and none of them falls back to another when empty.
        /// </summary>
        public string PrescriptionText { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ProfessionalInstructions { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListMedicationUnitFactory : ObjectFactory<ListMedicationUnit>
    {
        public ListMedicationUnitFactory(ObjectContext context) : base(context) { }
    }
}
