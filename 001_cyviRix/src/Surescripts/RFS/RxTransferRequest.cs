using System.Xml.Serialization;
namespace Surescripts.RFS
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://script.services.pmbc.com")]
	public partial class RxTransferRequest
	{
		
		private LTCLevelOfChangeCode messageRequestCodeField;
		
		private bool messageRequestCodeFieldSpecified;
		
		private string returnReceiptField;
		
		private string requestReferenceNumberField;
		
		private string followUpRequestField;
		
		private ChangeOfPrescriptionStatusCode changeOfPrescriptionStatusFlagField;
		
		private bool changeOfPrescriptionStatusFlagFieldSpecified;
		
		private BenefitsCoordinationRestricted benefitsCoordinationField;		
		private DiagnosisGeneral diagnosisGeneralField;
		
		private Facility facilityField;
		
		private FillStatus fillStatusField;
		
		private PatientMandatoryAddressType patientField;
		
		private PharmacyTransfer[] pharmacyField;
		
		private MandatoryPrescriberChoice prescriberField;
		
		private DispensingRequestCode dispensingRequestCodeField;
		
		private bool dispensingRequestCodeFieldSpecified;
		
		private DrugAdministrationRequest drugAdministrationRequestField;
		
		private Observation observationField;
		
		private SupervisorOptionalType supervisorField;
		
		private Pharmacist pharmacistField;
		
		private PrescribedMedication medicationDispensedField;
		
		private NewRxPrescribedMedication medicationPrescribedField;
		
		private TransferMedication medicationTransferRequestedField;
		
		private DateRange requestedDatesField;
		
		private bool prohibitRefillRequestField;
		
		private bool prohibitRefillRequestFieldSpecified;
		
		private string changeReasonTextField;
		
		private TransferRequestCode transferRequestField;		
		public LTCLevelOfChangeCode MessageRequestCode
		{
			get
			{
				return this.messageRequestCodeField;
			}
			set
			{
				this.messageRequestCodeField = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool MessageRequestCodeSpecified
		{
			get
			{
				return this.messageRequestCodeFieldSpecified;
			}
			set
			{
				this.messageRequestCodeFieldSpecified = value;
			}
		}
		
		public string ReturnReceipt
		{
			get
			{
				return this.returnReceiptField;
			}
			set
			{
				this.returnReceiptField = value;
			}
		}
		
		public string RequestReferenceNumber
		{
			get
			{
				return this.requestReferenceNumberField;
			}
			set
			{
				this.requestReferenceNumberField = value;
			}
		}
		
		public string FollowUpRequest
		{
			get
			{
				return this.followUpRequestField;
			}
			set
			{
				this.followUpRequestField = value;
			}
		}
		
		public ChangeOfPrescriptionStatusCode ChangeOfPrescriptionStatusFlag
		{
			get
			{
				return this.changeOfPrescriptionStatusFlagField;
			}
			set
			{
				this.changeOfPrescriptionStatusFlagField = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ChangeOfPrescriptionStatusFlagSpecified
		{
			get
			{
				return this.changeOfPrescriptionStatusFlagFieldSpecified;
			}
			set
			{
				this.changeOfPrescriptionStatusFlagFieldSpecified = value;
			}
		}
		
		public BenefitsCoordinationRestricted BenefitsCoordination
		{
			get
			{
				return this.benefitsCoordinationField;
			}
			set
			{
				this.benefitsCoordinationField = value;
			}
		}
		
		public DiagnosisGeneral DiagnosisGeneral
		{
			get
			{
				return this.diagnosisGeneralField;
			}
			set
			{
				this.diagnosisGeneralField = value;
			}
		}
		
		public Facility Facility
		{
			get
			{
				return this.facilityField;
			}
			set
			{
				this.facilityField = value;
			}
		}
		
		public FillStatus FillStatus
		{
			get
			{
				return this.fillStatusField;
			}
			set
			{
				this.fillStatusField = value;
			}
		}
		
		public PatientMandatoryAddressType Patient
		{
			get
			{
				return this.patientField;
			}
			set
			{
				this.patientField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("Pharmacy")]
		public PharmacyTransfer[] Pharmacy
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
		
		public MandatoryPrescriberChoice Prescriber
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
		
		public DispensingRequestCode DispensingRequestCode
		{
			get
			{
				return this.dispensingRequestCodeField;
			}
			set
			{
				this.dispensingRequestCodeField = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool DispensingRequestCodeSpecified
		{
			get
			{
				return this.dispensingRequestCodeFieldSpecified;
			}
			set
			{
				this.dispensingRequestCodeFieldSpecified = value;
			}
		}
		
		public DrugAdministrationRequest DrugAdministrationRequest
		{
			get
			{
				return this.drugAdministrationRequestField;
			}
			set
			{
				this.drugAdministrationRequestField = value;
			}
		}
		
		public Observation Observation
		{
			get
			{
				return this.observationField;
			}
			set
			{
				this.observationField = value;
			}
		}
		
		public SupervisorOptionalType Supervisor
		{
			get
			{
				return this.supervisorField;
			}
			set
			{
				this.supervisorField = value;
			}
		}
		
		public Pharmacist Pharmacist
		{
			get
			{
				return this.pharmacistField;
			}
			set
			{
				this.pharmacistField = value;
			}
		}
		
		public PrescribedMedication MedicationDispensed
		{
			get
			{
				return this.medicationDispensedField;
			}
			set
			{
				this.medicationDispensedField = value;
			}
		}
		
		public NewRxPrescribedMedication MedicationPrescribed
		{
			get
			{
				return this.medicationPrescribedField;
			}
			set
			{
				this.medicationPrescribedField = value;
			}
		}
		
		public TransferMedication MedicationTransferRequested
		{
			get
			{
				return this.medicationTransferRequestedField;
			}
			set
			{
				this.medicationTransferRequestedField = value;
			}
		}
		
		public DateRange RequestedDates
		{
			get
			{
				return this.requestedDatesField;
			}
			set
			{
				this.requestedDatesField = value;
			}
		}
		
		public bool ProhibitRefillRequest
		{
			get
			{
				return this.prohibitRefillRequestField;
			}
			set
			{
				this.prohibitRefillRequestField = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnoreAttribute()]
		public bool ProhibitRefillRequestSpecified
		{
			get
			{
				return this.prohibitRefillRequestFieldSpecified;
			}
			set
			{
				this.prohibitRefillRequestFieldSpecified = value;
			}
		}
		
		public string ChangeReasonText
		{
			get
			{
				return this.changeReasonTextField;
			}
			set
			{
				this.changeReasonTextField = value;
			}
		}
		
		public TransferRequestCode TransferRequest
		{
			get
			{
				return this.transferRequestField;
			}
			set
			{
				this.transferRequestField = value;
			}
		}
	}
}
