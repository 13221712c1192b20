/*
 * Holds the outcome of one drug screening as a plain data object. It carries a status and an
 * optional error, one nested warning shape per screening category, the user-defined drugs that no
 * check could cover, version and disclaimer text, the criteria that were screened, and the
 * finished reports as strings. Nothing in it computes anything: other code fills the properties
 * and reads them back.
 */
using System.Collections.Generic;
using AppService.Core.Models.Medication;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Util.RxFDB
{
    /// <summary>
    /// A drug screening's messages by category, with the RTF and plain-text reports built from them. A category with
    /// nothing to report stays null.
    /// </summary>
    public class DrugScreeningResults
    {
        /// <summary>
        /// Holds a new drug's name and whether that drug is user-defined.
        /// </summary>
        public class NewDrugWarning
        {
            public bool IsUserDefined { get; set; }
            public string DrugName { get; set; }
        }

        /// <summary>The messages of one category: general messages first, then one per finding.</summary>
        public class ScreeningWarning
        {
            public List<string> Messages { get; set; }
            public List<string> ScreenMessages { get; set; }
        }

        /// <summary>
        /// An interaction finding carries a severity and two clinical effect codes, so interactions
        /// cannot use the string-only ScreeningWarning shape.
        /// </summary>
        public class InteractionWarning
        {
            public class DdimScreenResult
            {
                public string ScreenMessage { get; set; }
                public string Severity { get; set; }
                public string ClinicalEffectCode1 { get; set; }
                public string ClinicalEffectCode2 { get; set; }
            }

            public List<string> Messages { get; set; }
            public List<DdimScreenResult> ScreenMessages { get; set; }
        }

        /// <summary>
        /// These six subclasses add no members; each category gets its own type with the same two
        /// message lists, and another category of this shape can be added the same way.
        /// </summary>
        public class DuplicateTherapyWarning : ScreeningWarning { }
        public class DuplicateIngredientWarning : ScreeningWarning { }
        public class LactationWarning : ScreeningWarning { }
        public class PediatricWarning : ScreeningWarning { }
        public class GeriatricWarning : ScreeningWarning { }
        public class PregnancyWarning : ScreeningWarning { }

        public class AllergyWarningDetailDto
        {
            public string Message { get; set; }
            public string CrossSensitivity { get; set; }
            public string InactiveIngredient { get; set; }
            public string Ingredient { get; set; }
            public string SpecificAllergenGroup { get; set; }
        }

        /// <summary>
        /// Allergies keep the two message lists and add structured details that name the
        /// ingredient, inactive ingredient, cross-sensitivity or allergen group behind a message.
        /// </summary>
        public class AllergyWarning : ScreeningWarning
        {
            public List<AllergyWarningDetailDto> AllergyWarningDetail { get; set; }
            /// <summary>The user-defined drug allergies, which no allergy test covers.</summary>
            public List<string> UserDefinedDrugAllergies { get; set; }
        }

        /// <summary>
        /// Medical condition findings carry a severity with each message, so they have their own
        /// shape rather than the string-only lists.
        /// </summary>
        public class MedicalConditionWarning
        {
            public class ScreenMessage
            {
                public string Message { get; set; }
                public string Severity { get; set; }
            }

            public List<string> Messages { get; set; }
            public List<ScreenMessage> ScreenMessages { get; set; }
        }

        /// <summary>
        /// Unlike the other categories, this one has no general messages, only one alert per
        /// medication with a seriousness and a short and an extended summary.
        /// </summary>
        public class ActXWarning
        {
            public class MedicationAlert
            {
                public string MedicationName { get; set; }
                public string Seriousness { get; set; }
                public string ShortSummary { get; set; }
                public string ExtendedSummary { get; set; }
            }

            public List<MedicationAlert> Alerts { get; set; }
        }

        /// <summary>
        /// Nullable, so null means no error was recorded; Status is set separately.
        /// </summary>
        public DrugScreeningError? Error { get; set; }
        public ScreeningStatus Status { get; set; }
        public bool ProspectiveDrugIsUserDefined { get; set; }
        public NewDrugWarning UserDefinedDrugWarning { get; set; }
        /// <summary>Names of the user-defined medications in the list, which no test covers.</summary>
        public List<string> WarnUserDefinedMedications { get; set; } = new List<string>();
        /// <summary>
        /// The category properties have no initializer, so a reader must check each one for null
        /// before touching its lists; WarnUserDefinedMedications is the only list that starts out
        /// empty.
        /// </summary>
        public InteractionWarning Interactions { get; set; }
        public DuplicateTherapyWarning DuplicateTherapy { get; set; }
        public DuplicateIngredientWarning DuplicateIngredients { get; set; }
        public AllergyWarning Allergies { get; set; }
        public MedicalConditionWarning MedicalConditions { get; set; }
        public PregnancyWarning PregnancyScreening { get; set; }
        public LactationWarning LactationScreening { get; set; }
        public PediatricWarning PediatricScreening { get; set; }
        public GeriatricWarning GeriatricScreening { get; set; }
        public ActXWarning ActXScreening { get; set; }
        public NDD_VersionDisclaimer Version { get; set; }
        public string DisclaimerText { get; set; }
        /// <summary>
        /// Both reports are stored as finished text; nothing in this class keeps them in step with
        /// the category properties.
        /// </summary>
        public string RTFResults { get; set; }
        public string PlainTextResults { get; set; }
        public Prm.BusinessObject.NonEntityObjects.DrugScreening.DrugScreeningCriteria DrugScreeningCriteria { get; set; }
    }
}
