/*
 * Groups a drug screening's output into one property per category, alongside the screened drug, a
 * status, an optional error, a plain-text rendering and disclaimer text. The categories come in
 * two shapes. Pregnancy, pediatric, medical condition, lactation, interaction and geriatric
 * screenings each hold a list of findings, every finding with its own FindingSeverity, plus an
 * overall FindingSeverity. Allergy, duplicate therapy, duplicate ingredient, ActX and the two
 * user-defined screenings hold warnings with no per-item severity and only an overall
 * NormalizedSeverityLevel. Nothing here initializes a property, so every category and every list
 * is null until set, and readers must check for null before iterating.
 */
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;

namespace AppService.Core.Models.Medication
{
    /// <summary>
    /// A drug screening's findings by category, each with its normalized severity, as the API returns them.
    /// </summary>
    public class NddDrugScreeningResults
    {
        /// <summary>
        /// A warning about a user-defined medication, identified only by name; its severity lives
        /// on the enclosing screening.
        /// </summary>
        public class UserDefinedMedicationWarning
        {
            public string MedicationName { get; set; }
        }

        /// <summary>
        /// Its Warnings carry no severity of their own, so OverallSeverityLevel is the only level
        /// this category has.
        /// </summary>
        public class UserDefinedMedicationScreening
        {
            public NormalizedSeverityLevel OverallSeverityLevel { get; set; }
            public List<UserDefinedMedicationWarning> Warnings { get; set; }
        }

        /// <summary>
        /// A warning about a user-defined allergy, identified only by its name.
        /// </summary>
        public class UserDefinedAllergyWarning
        {
            public string AllergyName { get; set; }
        }

        /// <summary>
        /// Same shape as the user-defined medication screening: one overall level and a list of
        /// name-only warnings.
        /// </summary>
        public class UserDefinedAllergyScreening
        {
            public NormalizedSeverityLevel OverallSeverityLevel { get; set; }
            public List<UserDefinedAllergyWarning> Warnings { get; set; }
        }

        /// <summary>
        /// The drug the results refer to, held in ProposedDrug, with a flag that marks it as
        /// user-defined.
        /// </summary>
        public class ProspectiveDrug
        {
            public bool IsUserDefined { get; set; }
            public string Name { get; set; }
        }

        /// <summary>A finding's severity: the database's level and wording, and where it stands on the normalized scale.</summary>
        public class FindingSeverity
        {
            public string Description { get; set; }
            public NormalizedSeverityLevel NormalizedSeverity { get; set; }
            public string Severity { get; set; }
            public string ShortDescription { get; set; }
        }

        /// <summary>
        /// One pregnancy finding: the medication it concerns, narrative text and that finding's own
        /// severity.
        /// </summary>
        public class PregnancyFinding
        {
            public string MedicationName { get; set; }
            public string Narrative { get; set; }
            public FindingSeverity Severity { get; set; }
        }

        /// <summary>
        /// OverallSeverity sits beside the per-finding severities, and nothing in this class
        /// computes it from them.
        /// </summary>
        public class PregnancyScreening
        {
            public List<PregnancyFinding> Findings { get; set; }
            public FindingSeverity OverallSeverity { get; set; }
        }

        /// <summary>
        /// Shaped exactly like a pregnancy finding.
        /// </summary>
        public class PediatricFinding
        {
            public string MedicationName { get; set; }
            public string Narrative { get; set; }
            public FindingSeverity Severity { get; set; }
        }

        public class PediatricScreening
        {
            public List<PediatricFinding> Findings { get; set; }
            public FindingSeverity OverallSeverity { get; set; }
        }

        /// <summary>
        /// Carries two separate texts, DiseaseDescription and FdbDescription, next to the
        /// medication name and the severity.
        /// </summary>
        public class MedicalConditionFinding
        {
            public string DiseaseDescription { get; set; }
            public string FdbDescription { get; set; }
            public string MedicationName { get; set; }
            public FindingSeverity Severity { get; set; }
        }

        public class MedicalConditionScreening
        {
            public List<MedicalConditionFinding> Findings { get; set; }
            public FindingSeverity OverallSeverity { get; set; }
        }

        /// <summary>
        /// Has both a structured Severity and a separate SeverityDescription string, plus excretion
        /// potential and effects on the infant as text.
        /// </summary>
        public class LactationFinding
        {
            public string Description { get; set; }
            public string EffectsOnInfant { get; set; }
            public string ExcretionPotential { get; set; }
            public string MedicationName { get; set; }
            public FindingSeverity Severity { get; set; }
            public string SeverityDescription { get; set; }
        }

        public class LactationScreening
        {
            public List<LactationFinding> Findings { get; set; }
            public FindingSeverity OverallSeverity { get; set; }
        }

        /// <summary>
        /// Pairs two medications by name; Effects is a list, so one interaction can report several
        /// effects, and the list is null if never set.
        /// </summary>
        public class InteractionFinding
        {
            public string Description { get; set; }
            public List<string> Effects { get; set; }
            public string FirstMedicationName { get; set; }
            public string SecondMedicationName { get; set; }
            public FindingSeverity Severity { get; set; }
        }

        public class InteractionScreening
        {
            public List<InteractionFinding> Findings { get; set; }
            public FindingSeverity OverallSeverity { get; set; }
        }

        /// <summary>
        /// DrugListNames lists the drug lists this medication matched, alongside its narrative and
        /// severity.
        /// </summary>
        public class GeriatricFinding
        {
            public List<string> DrugListNames { get; set; }
            public string MedicationName { get; set; }
            public string Narrative { get; set; }
            public FindingSeverity Severity { get; set; }
        }

        public class GeriatricScreening
        {
            public List<GeriatricFinding> Findings { get; set; }
            public FindingSeverity OverallSeverity { get; set; }
        }

        /// <summary>
        /// Pairs two medications that share ClassDescription; the warning has no severity of its
        /// own.
        /// </summary>
        public class DuplicateTherapyWarning
        {
            public string ClassDescription { get; set; }
            public string FirstMedicationName { get; set; }
            public string SecondMedicationName { get; set; }
        }

        public class DuplicateTherapyScreening
        {
            public NormalizedSeverityLevel OverallSeverityLevel { get; set; }
            public List<DuplicateTherapyWarning> Warnings { get; set; }
        }

        /// <summary>
        /// The shared ingredients arrive as one string; IngredientListCount is nullable and is not
        /// derived from that string here.
        /// </summary>
        public class DuplicateIngredientWarning
        {
            public string FirstMedicationName { get; set; }
            public string IngredientList { get; set; }
            public int? IngredientListCount { get; set; }
            public string SecondMedicationName { get; set; }
        }

        public class DuplicateIngredientScreening
        {
            public NormalizedSeverityLevel OverallSeverityLevel { get; set; }
            public List<DuplicateIngredientWarning> Warnings { get; set; }
        }

        /// <summary>
        /// Every field is a plain string, and none carries a severity; only the allergen and
        /// medication names are always meaningful together.
        /// </summary>
        public class AllergyWarning
        {
            public string AllergenName { get; set; }
            public string CrossSensitivity { get; set; }
            public string InactiveIngredient { get; set; }
            public string Ingredient { get; set; }
            public string MedicationName { get; set; }
            public string SpecificAllergenGroup { get; set; }
        }

        public class AllergyScreening
        {
            public NormalizedSeverityLevel OverallSeverityLevel { get; set; }
            public List<AllergyWarning> Warnings { get; set; }
        }

        /// <summary>
        /// Seriousness is free text rather than a NormalizedSeverityLevel; only ActXScreening's
        /// overall level is normalized.
        /// </summary>
        public class ActXWarning
        {
            public string ExtendedSummary { get; set; }
            public string MedicationName { get; set; }
            public string Seriousness { get; set; }
            public string ShortSummary { get; set; }
        }

        public class ActXScreening
        {
            public NormalizedSeverityLevel OverallSeverityLevel { get; set; }
            public List<ActXWarning> Warnings { get; set; }
        }

        /// <summary>
        /// One property per category follows, each null when that category was not filled in.
        /// </summary>
        public ActXScreening ActXResult { get; set; }
        public AllergyScreening AllergyResult { get; set; }
        public string DisclaimerText { get; set; }
        public DuplicateIngredientScreening DuplicateIngredientResult { get; set; }
        public DuplicateTherapyScreening DuplicateTherapyResult { get; set; }
        /// <summary>
        /// Nullable, unlike Status, which always has a value; the two are set independently.
        /// </summary>
        public DrugScreeningError? Error { get; set; }
        public GeriatricScreening GeriatricResult { get; set; }
        public InteractionScreening InteractionResult { get; set; }
        public LactationScreening LactationResult { get; set; }
        public MedicalConditionScreening MedicalConditionResult { get; set; }
        /// <summary>The highest level of any finding; null when the screening found nothing at all.</summary>
        public NormalizedSeverityLevel? OverallSeverityLevel { get; set; }
        public PediatricScreening PediatricResult { get; set; }
        /// <summary>
        /// A text rendering kept beside the structured category results; nothing here keeps the two
        /// in step.
        /// </summary>
        public string PlainTextResults { get; set; }
        public PregnancyScreening PregnancyResult { get; set; }
        public ProspectiveDrug ProposedDrug { get; set; }
        /// <summary>
        /// A non-nullable enum, so an unset value reads as its first member, Clear.
        /// </summary>
        public ScreeningStatus Status { get; set; }
        public UserDefinedAllergyScreening UserDefinedAllergyResult { get; set; }
        public UserDefinedMedicationScreening UserDefinedMedicationResult { get; set; }
        /// <summary>
        /// Holds an NDD_VersionDisclaimer value, separate from the DisclaimerText string.
        /// </summary>
        public NDD_VersionDisclaimer Version { get; set; }
    }
}
