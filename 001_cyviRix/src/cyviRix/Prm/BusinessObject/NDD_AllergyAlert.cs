namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A screened drug that matches one of the patient's drug allergies, and how it matched.</summary>
    public class NDD_AllergyAlert
    {
        public string AllergenName { get; set; }
        public string MedicationName { get; set; }
        public string Ingredient { get; set; }
        public string SpecificAllergenGroup { get; set; }
        public string CrossSensitivity { get; set; }
        public string InactiveIngredient { get; set; }

        public static string ScreeningMessage(NDD_AllergyAlert alert, bool rtf)
        {
            return NDD_DrugScreeningService.Text("Use of " + alert.MedicationName
                + " may result in an allergic reaction based on a reported history of allergy to " + alert.AllergenName + ".", rtf);
        }
    }
}
