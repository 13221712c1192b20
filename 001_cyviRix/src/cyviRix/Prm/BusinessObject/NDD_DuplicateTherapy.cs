/*
 * A duplicate therapy row and its report sentence.
 */
namespace cyviRix.Prm.BusinessObject
{
    /// <summary>Two screened drugs of the same therapeutic class.</summary>
    public class NDD_DuplicateTherapy
    {
        public string MedicationName1 { get; set; }
        public string MedicationName2 { get; set; }
        public string ClassDescription { get; set; }

        /// <summary>
        /// Example: "A", "B" and class "C" give "A and B may be duplicate therapy based on the
        /// therapeutic class C.", which Text escapes when rtf is true.
        /// </summary>
        public static string ScreeningMessage(NDD_DuplicateTherapy therapy, bool rtf)
        {
            return NDD_DrugScreeningService.Text(therapy.MedicationName1 + " and " + therapy.MedicationName2
                + " may be duplicate therapy based on the therapeutic class " + therapy.ClassDescription + ".", rtf);
        }
    }
}
