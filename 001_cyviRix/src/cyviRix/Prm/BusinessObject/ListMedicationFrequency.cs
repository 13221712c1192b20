/*
 * Maps a medication frequency row through the EntityObject base and adds a computed link to its
 * SNOMED description. The description is not stored. Each read of Description checks
 * SnomedConceptID, and when it has text, creates a MasterSnomedDescriptionFactory on the entity's
 * Context and asks it for the first row with that conceptId. The factory at the end creates and
 * finds frequencies within a given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMedicationFrequency : EntityObject
    {
        /// <summary>The SNOMED description of the frequency's concept (SnomedConceptID); null when it has none.</summary>
        public MasterSnomedDescription Description { get { return string.IsNullOrEmpty(SnomedConceptID) ? null : new MasterSnomedDescriptionFactory(Context).FindFirst("conceptId = {0}", SnomedConceptID); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string DosesPerDay { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Reads and writes under the name "DosesPerDay" as an int? rather than a string, giving a
        /// numeric, nullable view alongside the DosesPerDay string property.
        /// </summary>
        public int? DosesPerDayNull { get { return GetValue<int?>("DosesPerDay"); } set { SetValue(value, "DosesPerDay"); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public int InstructionsType { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid MedicationFrequencyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NumericValueNull { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PatientInstructions { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RangeMaxValueNull { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RangeMinValueNull { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Drives Description: a null value makes Description return null without any lookup, and
        /// any other text triggers a new factory and a FindFirst query on each read.
        /// </summary>
        public string SnomedConceptID { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListMedicationFrequencyFactory : ObjectFactory<ListMedicationFrequency>
    {
        public ListMedicationFrequencyFactory(ObjectContext context) : base(context) { }
    }
}
