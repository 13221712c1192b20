using System.Collections.Generic;
using AppService.Core.Models.Medication;
using cyviRix.FrameworkBO.Util.RxFDB;
using RestClients.ActX.JsonResponseObjects;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// What one screening found, by category; a category that was not screened stays null. Error is set (and nothing
    /// else) when no test could run.
    /// </summary>
    public class NDD_DrugScreeningResults
    {
        public DrugScreeningError? Error { get; set; }
        public bool ProspectiveDrugIsUserDefined { get; set; }
        public NDD_VersionDisclaimer Version { get; set; }
        public List<DrugItem> UserDefinedMedications { get; set; }
        public List<DrugAllergyItem> UserDefinedAllergies { get; set; }
        public List<NDD_DrugToDrugInteraction> DrugToDrugInteractions { get; set; }
        public List<NDD_DuplicateTherapy> DuplicateTherapies { get; set; }
        public List<NDD_DuplicateIngredient> DuplicateIngredients { get; set; }
        public List<NDD_AllergyAlert> AllergyAlerts { get; set; }
        public List<NDD_DrugDiseaseContraindications> DrugDiseaseContraindications { get; set; }
        public List<NDD_PregnancyPrecautions> PregnancyPrecautions { get; set; }
        public List<NDD_LactationPrecautions> LactationPrecautions { get; set; }
        public List<NDD_PediatricPrecautions> PediatricPrecautions { get; set; }
        public List<NDD_GeriatricPrecautions> GeriatricPrecautions { get; set; }
        /// <summary>The patient's pharmacogenomic alerts for the drugs, where the practice uses ActX.</summary>
        public ClinicalResults ActXMedicationAlert { get; set; }
    }
}
