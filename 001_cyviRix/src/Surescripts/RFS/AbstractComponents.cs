namespace Surescripts.RFS { 
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CancelRxResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RxChangeResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RxRenewalResponse))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://script.services.lorvebex.com")]
    public abstract class SCRIPTResponse {
        
        private MessageFunctionCode messageRequestCodeField;
        
        private bool messageRequestCodeFieldSpecified;
        
        private string returnReceiptField;
        
        private string requestReferenceNumberField;
        
        private ChangeOfPrescriptionStatusCode changeOfPrescriptionStatusFlagField;
        
        private bool changeOfPrescriptionStatusFlagFieldSpecified;
        
        private ResponseAbstractType responseField;
        
        private BaseBenefitsCoordination[] benefitsCoordinationField;
        
        private Facility[] facilityField;
        
        private PatientFullType[] patientField;
        
        private Pharmacy[] pharmacyField;
        
        private HistoryPrescriberChoice[] prescriberField;
        
        private Observation[] observationField;
        
        private SupervisorTypeAbstract[] supervisorField;
        
        private MedicationAbstract[] medicationDispensedField;
        
        private MedicationAbstract[] medicationDispensedAdministeredField;
        
        private MedicationAbstract[] medicationPrescribedField;
        
        private RefillResponseReplacedMedication[] medicationResponseField;
        
        /// <remarks/>
        public MessageFunctionCode MessageRequestCode {
            get {
                return this.messageRequestCodeField;
            }
            set {
                this.messageRequestCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MessageRequestCodeSpecified {
            get {
                return this.messageRequestCodeFieldSpecified;
            }
            set {
                this.messageRequestCodeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public string ReturnReceipt {
            get {
                return this.returnReceiptField;
            }
            set {
                this.returnReceiptField = value;
            }
        }
        
        /// <remarks/>
        public string RequestReferenceNumber {
            get {
                return this.requestReferenceNumberField;
            }
            set {
                this.requestReferenceNumberField = value;
            }
        }
        
        /// <remarks/>
        public ChangeOfPrescriptionStatusCode ChangeOfPrescriptionStatusFlag {
            get {
                return this.changeOfPrescriptionStatusFlagField;
            }
            set {
                this.changeOfPrescriptionStatusFlagField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ChangeOfPrescriptionStatusFlagSpecified {
            get {
                return this.changeOfPrescriptionStatusFlagFieldSpecified;
            }
            set {
                this.changeOfPrescriptionStatusFlagFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public ResponseAbstractType Response {
            get {
                return this.responseField;
            }
            set {
                this.responseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BenefitsCoordination")]
        public BaseBenefitsCoordination[] BenefitsCoordination {
            get {
                return this.benefitsCoordinationField;
            }
            set {
                this.benefitsCoordinationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Facility")]
        public Facility[] Facility {
            get {
                return this.facilityField;
            }
            set {
                this.facilityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Patient")]
        public PatientFullType[] Patient {
            get {
                return this.patientField;
            }
            set {
                this.patientField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Pharmacy")]
        public Pharmacy[] Pharmacy {
            get {
                return this.pharmacyField;
            }
            set {
                this.pharmacyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Prescriber")]
        public HistoryPrescriberChoice[] Prescriber {
            get {
                return this.prescriberField;
            }
            set {
                this.prescriberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Observation")]
        public Observation[] Observation {
            get {
                return this.observationField;
            }
            set {
                this.observationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Supervisor")]
        public SupervisorTypeAbstract[] Supervisor {
            get {
                return this.supervisorField;
            }
            set {
                this.supervisorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MedicationDispensed")]
        public MedicationAbstract[] MedicationDispensed {
            get {
                return this.medicationDispensedField;
            }
            set {
                this.medicationDispensedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MedicationDispensedAdministered")]
        public MedicationAbstract[] MedicationDispensedAdministered {
            get {
                return this.medicationDispensedAdministeredField;
            }
            set {
                this.medicationDispensedAdministeredField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MedicationPrescribed")]
        public MedicationAbstract[] MedicationPrescribed {
            get {
                return this.medicationPrescribedField;
            }
            set {
                this.medicationPrescribedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MedicationResponse")]
        public RefillResponseReplacedMedication[] MedicationResponse {
            get {
                return this.medicationResponseField;
            }
            set {
                this.medicationResponseField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RxRenewalRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RxHistoryRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RxFill))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RxChangeRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Resupply))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NewRx))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DrugAdministration))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CancelRx))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://script.services.lorvebex.com")]
    public abstract class SCRIPTRequest {
        
        private MessageFunctionCode messageRequestCodeField;
        
        private bool messageRequestCodeFieldSpecified;
        
        private string[] returnReceiptField;
        
        private string[] requestReferenceNumberField;
        
        private string[] followUpRequestField;
        
        private ChangeOfPrescriptionStatusCode[] changeOfPrescriptionStatusFlagField;
        
        private BaseBenefitsCoordination[] benefitsCoordinationField;
        
        private DiagnosisGeneral[] diagnosisGeneralField;
        
        private Facility[] facilityField;
        
        private FillStatus[] fillStatusField;
        
        private PatientFullType[] patientField;
        
        private OptionalPharmacy[] pharmacyField;
        
        private HistoryPrescriberChoice[] prescriberField;
        
        private DrugAdministrationRequest[] drugAdministrationRequestField;
        
        private Observation[] observationField;
        
        private MedicationAbstract[] medicationDispensedField;
        
        private MedicationAbstract[] medicationPrescribedField;
        
        private MedicationAbstract[] medicationRequestedField;
        
        private SupervisorTypeAbstract[] supervisorField;
        
        private DateRange[] requestedDatesField;
        
        private bool prohibitRefillRequestField;

        private bool prohibitRefillRequestFieldSpecified;

        private string changeReasonTextField;
        
        /// <remarks/>
        public MessageFunctionCode MessageRequestCode {
            get {
                return this.messageRequestCodeField;
            }
            set {
                this.messageRequestCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MessageRequestCodeSpecified {
            get {
                return this.messageRequestCodeFieldSpecified;
            }
            set {
                this.messageRequestCodeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ReturnReceipt")]
        public string[] ReturnReceipt {
            get {
                return this.returnReceiptField;
            }
            set {
                this.returnReceiptField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("RequestReferenceNumber")]
        public string[] RequestReferenceNumber {
            get {
                return this.requestReferenceNumberField;
            }
            set {
                this.requestReferenceNumberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("FollowUpRequest")]
        public string[] FollowUpRequest {
            get {
                return this.followUpRequestField;
            }
            set {
                this.followUpRequestField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ChangeOfPrescriptionStatusFlag")]
        public ChangeOfPrescriptionStatusCode[] ChangeOfPrescriptionStatusFlag {
            get {
                return this.changeOfPrescriptionStatusFlagField;
            }
            set {
                this.changeOfPrescriptionStatusFlagField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BenefitsCoordination")]
        public BaseBenefitsCoordination[] BenefitsCoordination {
            get {
                return this.benefitsCoordinationField;
            }
            set {
                this.benefitsCoordinationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DiagnosisGeneral")]
        public DiagnosisGeneral[] DiagnosisGeneral {
            get {
                return this.diagnosisGeneralField;
            }
            set {
                this.diagnosisGeneralField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Facility")]
        public Facility[] Facility {
            get {
                return this.facilityField;
            }
            set {
                this.facilityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("FillStatus")]
        public FillStatus[] FillStatus {
            get {
                return this.fillStatusField;
            }
            set {
                this.fillStatusField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Patient")]
        public PatientFullType[] Patient {
            get {
                return this.patientField;
            }
            set {
                this.patientField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Pharmacy")]
        public OptionalPharmacy[] Pharmacy {
            get {
                return this.pharmacyField;
            }
            set {
                this.pharmacyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Prescriber")]
        public HistoryPrescriberChoice[] Prescriber {
            get {
                return this.prescriberField;
            }
            set {
                this.prescriberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DrugAdministrationRequest")]
        public DrugAdministrationRequest[] DrugAdministrationRequest {
            get {
                return this.drugAdministrationRequestField;
            }
            set {
                this.drugAdministrationRequestField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Observation")]
        public Observation[] Observation {
            get {
                return this.observationField;
            }
            set {
                this.observationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MedicationDispensed")]
        public MedicationAbstract[] MedicationDispensed {
            get {
                return this.medicationDispensedField;
            }
            set {
                this.medicationDispensedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MedicationPrescribed")]
        public MedicationAbstract[] MedicationPrescribed {
            get {
                return this.medicationPrescribedField;
            }
            set {
                this.medicationPrescribedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("MedicationRequested")]
        public MedicationAbstract[] MedicationRequested {
            get {
                return this.medicationRequestedField;
            }
            set {
                this.medicationRequestedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Supervisor")]
        public SupervisorTypeAbstract[] Supervisor {
            get {
                return this.supervisorField;
            }
            set {
                this.supervisorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("RequestedDates")]
        public DateRange[] RequestedDates {
            get {
                return this.requestedDatesField;
            }
            set {
                this.requestedDatesField = value;
            }
        }
        
        /// <remarks/>
        public bool ProhibitRefillRequest {
            get {
                return this.prohibitRefillRequestField;
            }
            set {
                this.prohibitRefillRequestField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProhibitRefillRequestSpecified {
            get {
                return this.prohibitRefillRequestFieldSpecified;
            }
            set {
                this.prohibitRefillRequestFieldSpecified = value;
            }
        }

        /// <remarks/>
        public string ChangeReasonText {
            get {
                return this.changeReasonTextField;
            }
            set {
                this.changeReasonTextField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://transport.services.lorvebex.com")]
    public class Status {
        
        private StatusCode codeField;
        
        private DescriptionCode[] descriptionCodeField;
        
        private string descriptionField;
        private PrescriptionDeliveryMethod prescriptionDeliveryMethodField;

        private bool prescriptionDeliveryMethodFieldSpecified;
        
        /// <remarks/>
        public StatusCode Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DescriptionCode")]
        public DescriptionCode[] DescriptionCode {
            get {
                return this.descriptionCodeField;
            }
            set {
                this.descriptionCodeField = value;
            }
        }
        
        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        public PrescriptionDeliveryMethod PrescriptionDeliveryMethod {
            get {
                return this.prescriptionDeliveryMethodField;
            }
            set {
                this.prescriptionDeliveryMethodField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrescriptionDeliveryMethodSpecified {
            get {
                return this.prescriptionDeliveryMethodFieldSpecified;
            }
            set {
                this.prescriptionDeliveryMethodFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://transport.services.lorvebex.com")]
    public class BodyType {

        private object itemField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BenefitRequest", typeof(BenefitRequest))]
        [System.Xml.Serialization.XmlElementAttribute("BenefitResponse", typeof(BenefitResponse))]
        [System.Xml.Serialization.XmlElementAttribute("CFInventoryList", typeof(CFInventoryList))]
        [System.Xml.Serialization.XmlElementAttribute("CFManifest", typeof(CFManifest))]
        [System.Xml.Serialization.XmlElementAttribute("CFProductInquiry", typeof(CFProductInquiry))]
        [System.Xml.Serialization.XmlElementAttribute("CFProductInquiryResponse", typeof(CFProductInquiryResponse))]
        [System.Xml.Serialization.XmlElementAttribute("CFRxOrderCancel", typeof(CFRxOrderCancel))]
        [System.Xml.Serialization.XmlElementAttribute("CFRxOrderCompletion", typeof(CFRxOrderCompletion))]
        [System.Xml.Serialization.XmlElementAttribute("CFRxOrderRequest", typeof(CFRxOrderRequest))]
        [System.Xml.Serialization.XmlElementAttribute("CancelRx", typeof(CancelRx))]
        [System.Xml.Serialization.XmlElementAttribute("CancelRxResponse", typeof(CancelRxResponse))]
        [System.Xml.Serialization.XmlElementAttribute("Census", typeof(Census))]
        [System.Xml.Serialization.XmlElementAttribute("ClinicalInfoRequest", typeof(ClinicalInfoRequest))]
        [System.Xml.Serialization.XmlElementAttribute("ClinicalInfoResponse", typeof(ClinicalInfoResponse))]
        [System.Xml.Serialization.XmlElementAttribute("DrugAdministration", typeof(DrugAdministration))]
        [System.Xml.Serialization.XmlElementAttribute("Error", typeof(Error))]
        [System.Xml.Serialization.XmlElementAttribute("GetMessage", typeof(GetMessage))]
        [System.Xml.Serialization.XmlElementAttribute("MTMServiceDocumentation", typeof(MTMServiceDocumentation))]
        [System.Xml.Serialization.XmlElementAttribute("MTMServiceRequest", typeof(MTMServiceRequest))]
        [System.Xml.Serialization.XmlElementAttribute("MTMServiceResponse", typeof(MTMServiceResponse))]
        [System.Xml.Serialization.XmlElementAttribute("NewRx", typeof(NewRx))]
        [System.Xml.Serialization.XmlElementAttribute("NewRxRequest", typeof(NewRxRequest))]
        [System.Xml.Serialization.XmlElementAttribute("NewRxResponseDenied", typeof(NewRxResponseDenied))]
        [System.Xml.Serialization.XmlElementAttribute("PAAppealRequest", typeof(PAAppealRequest))]
        [System.Xml.Serialization.XmlElementAttribute("PAAppealResponse", typeof(PAAppealResponse))]
        [System.Xml.Serialization.XmlElementAttribute("PACancelRequest", typeof(PACancelRequest))]
        [System.Xml.Serialization.XmlElementAttribute("PACancelResponse", typeof(PACancelResponse))]
        [System.Xml.Serialization.XmlElementAttribute("PAInitiationRequest", typeof(PAInitiationRequest))]
        [System.Xml.Serialization.XmlElementAttribute("PAInitiationResponse", typeof(PAInitiationResponse))]
        [System.Xml.Serialization.XmlElementAttribute("PARequest", typeof(PARequest))]
        [System.Xml.Serialization.XmlElementAttribute("PAResponse", typeof(PAResponse))]
        [System.Xml.Serialization.XmlElementAttribute("PasswordChange", typeof(PasswordChange))]
        [System.Xml.Serialization.XmlElementAttribute("Resupply", typeof(Resupply))]
        [System.Xml.Serialization.XmlElementAttribute("RxChangeRequest", typeof(RxChangeRequest))]
        [System.Xml.Serialization.XmlElementAttribute("RxChangeResponse", typeof(RxChangeResponse))]
        [System.Xml.Serialization.XmlElementAttribute("RxFill", typeof(RxFill))]
        [System.Xml.Serialization.XmlElementAttribute("RxFillIndicatorChange", typeof(RxFillIndicatorChange))]
        [System.Xml.Serialization.XmlElementAttribute("RxHistoryRequest", typeof(RxHistoryRequest))]
        [System.Xml.Serialization.XmlElementAttribute("RxHistoryResponse", typeof(RxHistoryResponse))]
        [System.Xml.Serialization.XmlElementAttribute("RxRenewalRequest", typeof(RxRenewalRequest))]
        [System.Xml.Serialization.XmlElementAttribute("RxRenewalResponse", typeof(RxRenewalResponse))]
        [System.Xml.Serialization.XmlElementAttribute("RxTransferConfirm", typeof(RxTransferConfirm))]
        [System.Xml.Serialization.XmlElementAttribute("RxTransferRequest", typeof(RxTransferRequest))]
        [System.Xml.Serialization.XmlElementAttribute("RxTransferResponse", typeof(RxTransferResponse))]
        [System.Xml.Serialization.XmlElementAttribute("Status", typeof(Status))]
        [System.Xml.Serialization.XmlElementAttribute("Verify", typeof(Verify))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://transport.services.lorvebex.com")]
    public class MailboxType {
        
        private string mailboxIDField;
        
        private string deliveredIDField;
        
        private string additionalTraceNumberField;
        
        private string acknowledgementIDField;
        
        /// <remarks/>
        public string MailboxID {
            get {
                return this.mailboxIDField;
            }
            set {
                this.mailboxIDField = value;
            }
        }
        
        /// <remarks/>
        public string DeliveredID {
            get {
                return this.deliveredIDField;
            }
            set {
                this.deliveredIDField = value;
            }
        }
        
        /// <remarks/>
        public string AdditionalTraceNumber {
            get {
                return this.additionalTraceNumberField;
            }
            set {
                this.additionalTraceNumberField = value;
            }
        }
        
        /// <remarks/>
        public string AcknowledgementID {
            get {
                return this.acknowledgementIDField;
            }
            set {
                this.acknowledgementIDField = value;
            }
        }
    }
}
