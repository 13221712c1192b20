/*
 * Describes one medication entry of a PMBC response, tagged by MedicationAlternativeType, with its
 * formulary status, the quantity and supply requested, prescription details, per-pharmacy pricing
 * and ready-made display strings. Dates, quantities and refill counts are all kept as strings, so
 * nothing here parses or checks them. It derives from CyviRixtionAlternative, sits in the PMBC
 * ResponseDto.Medications array and carries its drug data in a DrugDto.
 */
using AppService.Core.Models.Surescripts.Medication;

namespace AppService.Core.Models.Surescripts.PMBC
{
    public class MedicationDto : CyviRixtionAlternative
    {
        public MedicationAlternativeTypeEnum MedicationAlternativeType { get; set; }

        public int MedId { get; set; }

        public string Description { get; set; }

        public string FormularyStatus { get; set; }

        public string FormularyStatusTerse { get; set; }

        public string QuantityRequested { get; set; }

        public string DaysSupplyRequested { get; set; }
        
        public string ProductCodeQualifier { get; set; }

        public string ProductCode { get; set; }

        public string Strength { get; set; }

        public string DrugDbCodeQualifier { get; set; }

        public string DrugDbCode { get; set; }

        public string DeaSchedule { get; set; }

        public string Quantity { get; set; }

        public string WrittenDate { get; set; }

        public string LastFillDate { get; set; }

        public string ExpirationDate { get; set; }

        public string EarliestFillDate { get; set; }

        public string PeriodEndDate { get; set; }

        public string DeliveredOnDate { get; set; }

        public string ValidatedOnDate { get; set; }

        public string DispenseAsWritten { get; set; }

        public string NumberOfRefills { get; set; }

        public string Diagnoses { get; set; }

        public string CouponNumber { get; set; }

        public string Note { get; set; }

        public string PriorAuthorization { get; set; }

        public string PriorAuthorizationStatus { get; set; }

        public string CompoundInformation { get; set; }

        public string SigText { get; set; }

        public string RefillsRemaining { get; set; }

        public string RefillsLimit { get; set; }

        public string ReasonForDawCode { get; set; }

        public string OfficeOfPharmacyAffairsId { get; set; }

        /// <summary>
        /// PricingCoverages holds the raw per-pharmacy rows, while DisplayPricingCoverages holds
        /// the formatted copay lines for display.
        /// </summary>
        public PricingCoverageDto[] PricingCoverages { get; set; }

        /// <summary>
        /// Nullable, so besides true and false it can stay null when never set.
        /// </summary>
        public bool? RequiresPA { get; set; }
        
        public bool DisplayHasRestrictions { get; set; }

        public string DisplaySinglePrice { get; set; }

        public string DisplayTerseSinglePrice { get; set; }

        public DisplayCopayDto[] DisplayPricingCoverages { get; set; }

        public DrugDto Drug { get; set; }
    }
}
