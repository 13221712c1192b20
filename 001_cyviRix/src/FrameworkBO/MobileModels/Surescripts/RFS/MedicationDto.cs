using AppService.Core.Models.Surescripts.Medication;

namespace AppService.Core.Models.Surescripts.RFS
{
    /// <summary>
    /// One RFS formulary entry for the prescribed drug or one of its alternatives, with status,
    /// copay display text and drug details.
    /// </summary>
    public class MedicationDto : CyviRixtionAlternative
    {
        /// <summary>
        /// Gets or sets the medication alternative type.
        /// This property determines the if the current alternative is the prescribed medication or alternative medication.
        /// </summary>
        public MedicationAlternativeTypeEnum MedicationAlternativeType { get; set; }

        /// <summary>
        /// Gets or sets the med id.
        /// </summary>
        public int MedId { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the preference level.
        /// </summary>
        public string PreferenceLevel { get; set; }

        /// <summary>
        /// Gets or sets the formulary status.
        /// </summary>
        public string FormularyStatus { get; set; }

        /// <summary>
        /// Gets or sets the formulary status terse.
        /// </summary>
        public string FormularyStatusTerse { get; set; }

        /// <summary>
        /// Gets or sets the formulary status code
        /// </summary>
        public string FormularyStatusCode { get; set; }

        /// <summary>
        /// Gets or sets the formulary cost.
        /// </summary>
        public string FormularyCost { get; set; }

        /// <summary>
        /// Gets or sets the formulary copays.
        /// </summary>
        public string[] FormularyCopays { get; set; }

        /// <summary>
        /// Gets or sets the coverage factors.
        /// </summary>
        public string[] CoverageFactors { get; set; }

        /// <summary>
        /// Gets or sets the drug type.
        /// </summary>
        public string DrugType { get; set; }

        /// <summary>
        /// Gets or sets the drug class.
        /// </summary>
        public string DrugClass { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [requires pa].
        /// </summary>
        public bool? RequiresPA { get; set; }

        /// <summary>
        /// Gets or sets the formulary coverage restrictions.
        /// </summary>
        public string FormularyCoverageRestrictions { get; set; }

        /// <summary>
        /// Gets or sets the display formulary eligibility label.
        /// </summary>
        public string DisplayFormularyEligibilityLabel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [display formulary eligibility expired].
        /// </summary>
        public bool DisplayFormularyEligibilityExpired { get; set; }

        /// <summary>
        /// Gets or sets the display single copay label.
        /// </summary>
        public string DisplaySingleCopayLabel { get; set; }

        /// <summary>
        /// Gets or sets the display single copay value terse.
        /// </summary>
        public string DisplaySingleCopayTerseValue { get; set; }

        /// <summary>
        /// Gets or sets the display single copay value.
        /// </summary>
        public string DisplaySingleCopayValue { get; set; }

        /// <summary>
        /// Gets or sets the display copay.
        /// </summary>
        public DisplayCopayDto[] DisplayCopay { get; set; }

        /// <summary>
        /// Gets or sets the drug.
        /// </summary>
        public DrugDto Drug { get; set; }
    }
}
