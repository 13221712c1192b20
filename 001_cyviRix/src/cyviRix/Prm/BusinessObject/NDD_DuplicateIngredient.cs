/*
 * A duplicate ingredient row and the sentence reported for it.
 */
namespace cyviRix.Prm.BusinessObject
{
    /// <summary>Two screened drugs that share ingredients.</summary>
    public class NDD_DuplicateIngredient
    {
        public string MedicationName1 { get; set; }
        public string MedicationName2 { get; set; }
        public string IngredientList { get; set; }
        public int? ListCountNull { get; set; }

        public static string ScreeningMessage(NDD_DuplicateIngredient duplicate, bool rtf)
        {
            // Plural only when ListCountNull is above 1. A null count compares false, so 2 gives
            // "ingredients" while null or 1 gives "ingredient".
            string ingredients = duplicate.ListCountNull > 1 ? "ingredients " : "ingredient ";
            return NDD_DrugScreeningService.Text(duplicate.MedicationName1 + " and " + duplicate.MedicationName2
                + " contain the same " + ingredients + duplicate.IngredientList + ".", rtf);
        }
    }
}
