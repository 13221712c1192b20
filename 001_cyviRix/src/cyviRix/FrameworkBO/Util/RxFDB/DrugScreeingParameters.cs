/*
 * Holds the inputs and settings of one drug screening as public fields with no logic: the drug
 * being added, the current drug, allergy and diagnosis lists, patient flags and age in days, one
 * severity filter per screening kind, and string and flag fields that start empty or false. Each
 * default applies unless the caller overwrites it.
 */
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Util.RxFDB
{
    [Serializable()]
    public class DrugScreeingParameters
    {
        public DrugItem NewDrugItem;

        /// <summary>
        /// The three lists have no initializer, so they stay null until the caller assigns them.
        /// </summary>
        public List<DrugItem> DrugList;

        public List<DrugAllergyItem> AllergyList;

        public List<DrugDiagnosisItem> DiagnosisList;

        public bool IsPregnant = false;

        public bool IsGeriatic = false;

        public bool IsLactation = false;

        public bool SkipPracticeProviderSettings = false;

        public int AgeInDays = 0;

        public fdbDDIMSeverityFilter InteractionSeverityFilter = fdbDDIMSeverityFilter.fdbDDIMSFUnknownSevere;

        public fdbLACTSeverityFilter LactationSeverityFilter = fdbLACTSeverityFilter.fdbLACTSFAll;

        public fdbPEDISeverityFilter PediatricSeverityFilter = fdbPEDISeverityFilter.fdbPEDISFAll;

        public fdbGERISeverityFilter GeriaticSeverityFilter = fdbGERISeverityFilter.fdbGERISFAll;

        public fdbDDCMSeverityFilter DDCMSeverityFilter = fdbDDCMSeverityFilter.fdbDDCMSFWarning;

        public bool IncludeInteractionSeverityFilterDetail = false;

        public int DrugScreeningOption = 268435455;

        public string ResultRTF = string.Empty;

        public Neo.Core.NeoDate IssueDate = Neo.Core.NeoDate.Null;

        public int AllowNoOfDaysExpired = 60;
        public string ExpirationWarning = string.Empty;
        public string RTFColorTable = string.Empty;

        public int AllergyMatchOption = 268435455;

        public Guid ProviderUid = Guid.Empty;

        public int NoOfDaysExpired;

        public bool FoundAlertPrecaution = false;
    }
}
