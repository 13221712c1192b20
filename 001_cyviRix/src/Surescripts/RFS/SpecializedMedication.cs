using System.Xml.Serialization;
namespace Surescripts.RFS
{
	[XmlInclude(typeof(CFMedicationLotOptional))]
	[XmlInclude(typeof(CFMedicationLotNotUsedInCompoundIngredient))]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://structures.services.pmbc.com")]
	public partial class SpecializedMedication
	{
		
		private string drugDescriptionField;
		
		private DrugCoded[] drugCodedField;
		
		private Quantity[] quantityField;
		
		private string[] daysSupplyField;
		
		private DateType[] writtenDateField;
		
		private DateType[] lastFillDateField;
		
		private DateType[] expirationDateField;
		
		private DateType[] effectiveDateField;
		
		private DateType[] periodEndField;
		
		private DateType[] deliveredOnDateField;
		
		private DateType[] dateValidatedField;
		
		private SubstitutionCode substitutionsField;
		
		private bool substitutionsFieldSpecified;
		
		private string[] numberOfRefillsField;
		
		private Diagnosis[] diagnosisField;
		
		private string couponNumberField;
		
		private string[] priorAuthorizationField;
		
		private string[] noteField;
		
		private DrugUseEvaluation[] drugUseEvaluationField;
		
		private DrugCoverageStatusCode[] drugCoverageStatusCodeField;
		
		private PriorAuthorizationStatusCode[] priorAuthorizationStatusField;
		
		private OtherCompoundInformationType[] otherCompoundInformationField;
		
		private Sig[] sigField;
		
		private CompoundIngredient[] compoundField;
		
		private DateType[] soldDateField;
		
		private string[] pharmacyRequestedRefillsField;
		
		private DoNotFillCode[] doNotFillField;
		
		private System.DateTime[] neededNoLaterThanDateField;
		
		private TimeZone[] timeZoneField;
		
		private string[] neededNoLaterThanReasonField;
		
		private string[] refillsRemainingField;
		
		private string[] historyPrescriberOrderNumberField;
		
		private OrderCaptureMethodCode[] orderCaptureMethodField;
		
		private OptionalPharmacy[] pharmacyField;
		
		private HistoryPrescriberChoice[] prescriberField;
		
		private HistorySource[] historySourceField;
		
		private ReasonForSubstitutionCodeUsed reasonForSubstitutionCodeUsedField;
		
		private bool reasonForSubstitutionCodeUsedFieldSpecified;
		
		private SplitScriptIndicator splitScriptField;
		
		private bool splitScriptFieldSpecified;
		
		private string[] manufacturerNameField;
		
		private LotNumber[] lotNumberField;
		public string DrugDescription
		{
			get
			{
				return this.drugDescriptionField;
			}
			set
			{
				this.drugDescriptionField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("DrugCoded")]
		public DrugCoded[] DrugCoded
		{
			get
			{
				return this.drugCodedField;
			}
			set
			{
				this.drugCodedField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("Quantity")]
		public Quantity[] Quantity
		{
			get
			{
				return this.quantityField;
			}
			set
			{
				this.quantityField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("DaysSupply")]
		public string[] DaysSupply
		{
			get
			{
				return this.daysSupplyField;
			}
			set
			{
				this.daysSupplyField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("WrittenDate")]
		public DateType[] WrittenDate
		{
			get
			{
				return this.writtenDateField;
			}
			set
			{
				this.writtenDateField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("LastFillDate")]
		public DateType[] LastFillDate
		{
			get
			{
				return this.lastFillDateField;
			}
			set
			{
				this.lastFillDateField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("ExpirationDate")]
		public DateType[] ExpirationDate
		{
			get
			{
				return this.expirationDateField;
			}
			set
			{
				this.expirationDateField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("EffectiveDate")]
		public DateType[] EffectiveDate
		{
			get
			{
				return this.effectiveDateField;
			}
			set
			{
				this.effectiveDateField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("PeriodEnd")]
		public DateType[] PeriodEnd
		{
			get
			{
				return this.periodEndField;
			}
			set
			{
				this.periodEndField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("DeliveredOnDate")]
		public DateType[] DeliveredOnDate
		{
			get
			{
				return this.deliveredOnDateField;
			}
			set
			{
				this.deliveredOnDateField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("DateValidated")]
		public DateType[] DateValidated
		{
			get
			{
				return this.dateValidatedField;
			}
			set
			{
				this.dateValidatedField = value;
			}
		}
		
		public SubstitutionCode Substitutions
		{
			get
			{
				return this.substitutionsField;
			}
			set
			{
				this.substitutionsField = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool SubstitutionsSpecified
		{
			get
			{
				return this.substitutionsFieldSpecified;
			}
			set
			{
				this.substitutionsFieldSpecified = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("NumberOfRefills")]
		public string[] NumberOfRefills
		{
			get
			{
				return this.numberOfRefillsField;
			}
			set
			{
				this.numberOfRefillsField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("Diagnosis")]
		public Diagnosis[] Diagnosis
		{
			get
			{
				return this.diagnosisField;
			}
			set
			{
				this.diagnosisField = value;
			}
		}
		
		public string CouponNumber
		{
			get
			{
				return this.couponNumberField;
			}
			set
			{
				this.couponNumberField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("PriorAuthorization")]
		public string[] PriorAuthorization
		{
			get
			{
				return this.priorAuthorizationField;
			}
			set
			{
				this.priorAuthorizationField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("Note")]
		public string[] Note
		{
			get
			{
				return this.noteField;
			}
			set
			{
				this.noteField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("DrugUseEvaluation")]
		public DrugUseEvaluation[] DrugUseEvaluation
		{
			get
			{
				return this.drugUseEvaluationField;
			}
			set
			{
				this.drugUseEvaluationField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("DrugCoverageStatusCode")]
		public DrugCoverageStatusCode[] DrugCoverageStatusCode
		{
			get
			{
				return this.drugCoverageStatusCodeField;
			}
			set
			{
				this.drugCoverageStatusCodeField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("PriorAuthorizationStatus")]
		public PriorAuthorizationStatusCode[] PriorAuthorizationStatus
		{
			get
			{
				return this.priorAuthorizationStatusField;
			}
			set
			{
				this.priorAuthorizationStatusField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("OtherCompoundInformation")]
		public OtherCompoundInformationType[] OtherCompoundInformation
		{
			get
			{
				return this.otherCompoundInformationField;
			}
			set
			{
				this.otherCompoundInformationField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("Sig")]
		public Sig[] Sig
		{
			get
			{
				return this.sigField;
			}
			set
			{
				this.sigField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("Compound")]
		public CompoundIngredient[] Compound
		{
			get
			{
				return this.compoundField;
			}
			set
			{
				this.compoundField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("SoldDate")]
		public DateType[] SoldDate
		{
			get
			{
				return this.soldDateField;
			}
			set
			{
				this.soldDateField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("PharmacyRequestedRefills")]
		public string[] PharmacyRequestedRefills
		{
			get
			{
				return this.pharmacyRequestedRefillsField;
			}
			set
			{
				this.pharmacyRequestedRefillsField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("DoNotFill")]
		public DoNotFillCode[] DoNotFill
		{
			get
			{
				return this.doNotFillField;
			}
			set
			{
				this.doNotFillField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("NeededNoLaterThanDate")]
		public System.DateTime[] NeededNoLaterThanDate
		{
			get
			{
				return this.neededNoLaterThanDateField;
			}
			set
			{
				this.neededNoLaterThanDateField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("TimeZone")]
		public TimeZone[] TimeZone
		{
			get
			{
				return this.timeZoneField;
			}
			set
			{
				this.timeZoneField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("NeededNoLaterThanReason")]
		public string[] NeededNoLaterThanReason
		{
			get
			{
				return this.neededNoLaterThanReasonField;
			}
			set
			{
				this.neededNoLaterThanReasonField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("RefillsRemaining")]
		public string[] RefillsRemaining
		{
			get
			{
				return this.refillsRemainingField;
			}
			set
			{
				this.refillsRemainingField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("HistoryPrescriberOrderNumber")]
		public string[] HistoryPrescriberOrderNumber
		{
			get
			{
				return this.historyPrescriberOrderNumberField;
			}
			set
			{
				this.historyPrescriberOrderNumberField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("OrderCaptureMethod")]
		public OrderCaptureMethodCode[] OrderCaptureMethod
		{
			get
			{
				return this.orderCaptureMethodField;
			}
			set
			{
				this.orderCaptureMethodField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("Pharmacy")]
		public OptionalPharmacy[] Pharmacy
		{
			get
			{
				return this.pharmacyField;
			}
			set
			{
				this.pharmacyField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("Prescriber")]
		public HistoryPrescriberChoice[] Prescriber
		{
			get
			{
				return this.prescriberField;
			}
			set
			{
				this.prescriberField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("HistorySource")]
		public HistorySource[] HistorySource
		{
			get
			{
				return this.historySourceField;
			}
			set
			{
				this.historySourceField = value;
			}
		}
		
		public ReasonForSubstitutionCodeUsed ReasonForSubstitutionCodeUsed
		{
			get
			{
				return this.reasonForSubstitutionCodeUsedField;
			}
			set
			{
				this.reasonForSubstitutionCodeUsedField = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ReasonForSubstitutionCodeUsedSpecified
		{
			get
			{
				return this.reasonForSubstitutionCodeUsedFieldSpecified;
			}
			set
			{
				this.reasonForSubstitutionCodeUsedFieldSpecified = value;
			}
		}
		
		public SplitScriptIndicator SplitScript
		{
			get
			{
				return this.splitScriptField;
			}
			set
			{
				this.splitScriptField = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool SplitScriptSpecified
		{
			get
			{
				return this.splitScriptFieldSpecified;
			}
			set
			{
				this.splitScriptFieldSpecified = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("ManufacturerName")]
		public string[] ManufacturerName
		{
			get
			{
				return this.manufacturerNameField;
			}
			set
			{
				this.manufacturerNameField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("LotNumber")]
		public LotNumber[] LotNumber
		{
			get
			{
				return this.lotNumberField;
			}
			set
			{
				this.lotNumberField = value;
			}
		}
	}
}
