namespace Surescripts.RFS {
    using System.Xml.Serialization;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://script.services.pmbc.com")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class RxHistoryResponse {
        
        private MessageFunctionCode messageRequestCodeField;
        
        private bool messageRequestCodeFieldSpecified;
        
        private string returnReceiptField;
        
        private string requestReferenceNumberField;
        
        private ChangeOfPrescriptionStatusCode changeOfPrescriptionStatusFlagField;
        
        private bool changeOfPrescriptionStatusFlagFieldSpecified;
        
        private RxHistoryResponseType responseField;
        
        private RxHistoryBenefitsCoordination[] benefitsCoordinationField;
        
        private Facility facilityField;
        
        private PatientType patientField;
        
        private OptionalPharmacy pharmacyField;
        
        private HistoryPrescriberChoice prescriberField;
        
        private Observation observationField;
        
        private SupervisorType supervisorField;
        
        private MedicationAbstract[] itemsField;
        
        private ItemsChoiceType2[] itemsElementNameField;
        
        private DateRange requestedDatesField;
        
        public MessageFunctionCode MessageRequestCode {
            get {
                return this.messageRequestCodeField;
            }
            set {
                this.messageRequestCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MessageRequestCodeSpecified {
            get {
                return this.messageRequestCodeFieldSpecified;
            }
            set {
                this.messageRequestCodeFieldSpecified = value;
            }
        }
        
        public string ReturnReceipt {
            get {
                return this.returnReceiptField;
            }
            set {
                this.returnReceiptField = value;
            }
        }
        
        public string RequestReferenceNumber {
            get {
                return this.requestReferenceNumberField;
            }
            set {
                this.requestReferenceNumberField = value;
            }
        }
        
        public ChangeOfPrescriptionStatusCode ChangeOfPrescriptionStatusFlag {
            get {
                return this.changeOfPrescriptionStatusFlagField;
            }
            set {
                this.changeOfPrescriptionStatusFlagField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ChangeOfPrescriptionStatusFlagSpecified {
            get {
                return this.changeOfPrescriptionStatusFlagFieldSpecified;
            }
            set {
                this.changeOfPrescriptionStatusFlagFieldSpecified = value;
            }
        }
        
        public RxHistoryResponseType Response {
            get {
                return this.responseField;
            }
            set {
                this.responseField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("BenefitsCoordination")]
        public RxHistoryBenefitsCoordination[] BenefitsCoordination {
            get {
                return this.benefitsCoordinationField;
            }
            set {
                this.benefitsCoordinationField = value;
            }
        }
        
        public Facility Facility {
            get {
                return this.facilityField;
            }
            set {
                this.facilityField = value;
            }
        }
        
        public PatientType Patient {
            get {
                return this.patientField;
            }
            set {
                this.patientField = value;
            }
        }
        
        public OptionalPharmacy Pharmacy {
            get {
                return this.pharmacyField;
            }
            set {
                this.pharmacyField = value;
            }
        }
        
        public HistoryPrescriberChoice Prescriber {
            get {
                return this.prescriberField;
            }
            set {
                this.prescriberField = value;
            }
        }
        
        public Observation Observation {
            get {
                return this.observationField;
            }
            set {
                this.observationField = value;
            }
        }
        
        public SupervisorType Supervisor {
            get {
                return this.supervisorField;
            }
            set {
                this.supervisorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("MedicationDispensed", typeof(HistoryDispensedMedication))]
        [System.Xml.Serialization.XmlElementAttribute("MedicationDispensedAdministered", typeof(HistoryDispensedMedication))]
        [System.Xml.Serialization.XmlElementAttribute("MedicationPrescribed", typeof(HistoryPrescribedMedication))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public MedicationAbstract[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemsChoiceType2[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }
        
        public DateRange RequestedDates {
            get {
                return this.requestedDatesField;
            }
            set {
                this.requestedDatesField = value;
            }
        }
    }
}
