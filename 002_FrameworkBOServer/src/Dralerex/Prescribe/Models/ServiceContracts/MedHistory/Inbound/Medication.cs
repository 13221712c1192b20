namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory.Inbound
{
    /// <summary>
    /// Medication data received as part of a medications history response.
    /// </summary>
    public class Medication
    {
        /// <summary>
        /// Stored as a byte, so counts above 255 cannot be held.
        /// </summary>
        public byte? NumberOfRefills { get; set; }

        public byte? NumberOfPackagesDispensed { get; set; }

        public string NationalDrugCode { get; set; }

        public bool IsSubstitutionAllowed { get; set; }

        public string DrugDescription { get; set; }

        // needs to be populated along with StructuredSigXml,
        // because the SIG XML is the only one with doseform structured data
        public string SigText { get; set; }

        // needs to be populated along with SigText,
        // because the SIG XML is the only one with doseform structured data
        public string StructuredSigXml { get; set; }

        public System.DateTime? LastFillDate { get; set; }

        public System.DateTime? WrittenDate { get; set; }

        /// <summary>
        /// Nullable, and when set RxCuiType gives the term type the value refers to.
        /// </summary>
        public int? RxCui { get; set; }

        public RxNormTermType? RxCuiType { get; set; }

        public string Strength { get; set; }

        public StrengthForm? StrengthForm { get; set; }

        public StrengthUnitOfMeasure? StrengthUnitOfMeasure { get; set; }

        public UnitOfMeasure? RxUnitOfMeasure { get; set; }

        /// <summary>
        /// Decimal allows fractional quantities, and RxDispenseQualifier gives the unit the amount
        /// is counted in.
        /// </summary>
        public decimal? RxDispenseAmount { get; set; }

        public QuantityQualifier? RxDispenseQualifier { get; set; }

        public string NotesToPharmacy { get; set; }

        public string PriorAuthorization { get; set; }

        public int? DaysSupply { get; set; }
       
        public Coding PrimaryDiagnosis { get; set; }
        
        public Coding SecondaryDiagnosis { get; set; }

        public MedicationType? Type { get; set; }
        
        public DeaClassCode? DeaClassCode { get; set; }
    }
}
