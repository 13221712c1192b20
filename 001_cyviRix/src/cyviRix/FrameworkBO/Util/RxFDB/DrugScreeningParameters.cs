/*
 * Bundles the inputs for a drug screening run: the new drug, the current drug list, the patient's
 * allergies and diagnoses, pregnancy, lactation and geriatric flags, and age. It also holds a
 * severity filter for each check type from the FirstDataBank library. It has no logic, and callers
 * set its public fields directly.
 */
using FirstDataBank;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Util.RxFDB
{
    [Serializable]
    public class DrugScreeningParameters
    {
        public DrugItem NewDrugItem;
        public List<DrugItem> DrugList;
        public Guid PatientUid;
        public List<DrugAllergyItem> AllergyList;
        public List<DrugDiagnosisItem> DiagnosisList;

        public bool IsPregnant;
        public bool IsGeriatic;
        public bool IsLactation;
        public Prm.BusinessObject.NonEntityObjects.DrugScreening.DrugScreeningCriteria DrugScreeningCriteria;
        public int AgeInDays;
        /// <summary>
        /// By default, interaction checks use the unknown-severe filter and DDCM uses the warning
        /// filter. Lactation, pediatric and geriatric checks use their All filters.
        /// </summary>
        public fdbDDIMSeverityFilter InteractionSeverityFilter = fdbDDIMSeverityFilter.fdbDDIMSFUnknownSevere;
        public fdbLACTSeverityFilter LactationSeverityFilter = fdbLACTSeverityFilter.fdbLACTSFAll;
        public fdbPEDISeverityFilter PediatricSeverityFilter = fdbPEDISeverityFilter.fdbPEDISFAll;
        public fdbGERISeverityFilter GeriaticSeverityFilter = fdbGERISeverityFilter.fdbGERISFAll;
        public fdbDDCMSeverityFilter DDCMSeverityFilter = fdbDDCMSeverityFilter.fdbDDCMSFWarning;
        /// <summary>
        /// Both the screening option and the allergy match option default to All.
        /// </summary>
        public DrugScreeningOption DrugScreeningOption = DrugScreeningOption.All;
        public int AllowNoOfDaysExpired = 60;
        public string RTFColorTable = string.Empty;
        public Prm.BusinessObject.NonEntityObjects.DrugScreening.AllergyMatchOptions AllergyMatchOption = Prm.BusinessObject.NonEntityObjects.DrugScreening.AllergyMatchOptions.All;
        public DrugScreeningParameters()
        {
        }
    }
}
