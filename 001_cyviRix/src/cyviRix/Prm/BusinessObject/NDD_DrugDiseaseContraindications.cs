/*
 * A contraindication row and the sentence the screening report shows for it.
 */
namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A screened drug that is contraindicated for one of the patient's conditions.</summary>
    public class NDD_DrugDiseaseContraindications : NDD_SeverityRow
    {
        public string MedicationName { get; set; }
        public string DiseaseDescription { get; set; }
        public string FDBDescription { get; set; }

        /// <summary>
        /// Example: MedicationName "A", DiseaseDescription "B" and FDBDescription "C" give "Use of
        /// A may be contraindicated for B (C).", escaped by Text when rtf is true. A null name
        /// concatenates as empty.
        /// </summary>
        public static string SceeningMessage(NDD_DrugDiseaseContraindications contraindication, bool rtf)
        {
            return NDD_DrugScreeningService.Text("Use of " + contraindication.MedicationName + " may be contraindicated for "
                + contraindication.DiseaseDescription + " (" + contraindication.FDBDescription + ").", rtf);
        }
    }
}
