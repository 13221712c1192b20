namespace cyviRix.Prm.BusinessObject
{
    /// <summary>An interaction the drug database knows between two of the screened drugs.</summary>
    public class NDD_DrugToDrugInteraction : NDD_SeverityRow
    {
        public string MedicationName1 { get; set; }
        public string MedicationName2 { get; set; }
        public string InteractionDescription { get; set; }
        public string SeverityLevelDescription { get; set; }
        public string ClinicalEffectText1 { get; set; }
        public string ClinicalEffectText2 { get; set; }
        public string ClinicalEffectText3 { get; set; }
        public string ClinicalEffectText4 { get; set; }

        /// <summary>The sentence the reports show for the interaction (RTF-escaped when rtf is set).</summary>
        public static string ScreeningMessage(NDD_DrugToDrugInteraction interaction, bool rtf)
        {
            return NDD_DrugScreeningService.Text("Use of " + interaction.MedicationName1 + " and " + interaction.MedicationName2
                + " may interact based on the potential interaction between " + (interaction.InteractionDescription ?? string.Empty).Replace("/", " and ") + ".", rtf);
        }
    }
}
