namespace Surescripts.RFS {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.lorvebex.com")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RxHistoryBenefitsCoordination))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BenefitsCoordinationBenefitCheck))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BenefitsCoordinationRestricted))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BenefitsCoordination))]
    public class BaseBenefitsCoordination {
        
        private PayerID payerIdentificationField;
        
        private string payerNameField;
        
        private string cardholderIDField;
        
        private NameType cardHolderNameField;
        
        private string groupIDField;
        
        private PayerResponsibilityCode payerResponsibilityCodeField;
        
        private bool payerResponsibilityCodeFieldSpecified;
        
        private PatientRelationshipCode patientRelationshipField;
        
        private bool patientRelationshipFieldSpecified;
        
        private string personCodeField;
        
        private string groupNameField;
        
        private AddressType addressField;
        
        private CommunicationNumbersType communicationNumbersField;
        
        private ConsentCode consentField;
        
        private bool consentFieldSpecified;
        
        private string pBMMemberIDField;
        
        private NameType responsiblePartyField;
        
        private ServiceTypeCode serviceTypeCodedField;
        
        private bool serviceTypeCodedFieldSpecified;
        
        /// <remarks/>
        public PayerID PayerIdentification {
            get {
                return this.payerIdentificationField;
            }
            set {
                this.payerIdentificationField = value;
            }
        }
        
        /// <remarks/>
        public string PayerName {
            get {
                return this.payerNameField;
            }
            set {
                this.payerNameField = value;
            }
        }
        
        /// <remarks/>
        public string CardholderID {
            get {
                return this.cardholderIDField;
            }
            set {
                this.cardholderIDField = value;
            }
        }
        
        /// <remarks/>
        public NameType CardHolderName {
            get {
                return this.cardHolderNameField;
            }
            set {
                this.cardHolderNameField = value;
            }
        }
        
        /// <remarks/>
        public string GroupID {
            get {
                return this.groupIDField;
            }
            set {
                this.groupIDField = value;
            }
        }
        
        /// <remarks/>
        public PayerResponsibilityCode PayerResponsibilityCode {
            get {
                return this.payerResponsibilityCodeField;
            }
            set {
                this.payerResponsibilityCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PayerResponsibilityCodeSpecified {
            get {
                return this.payerResponsibilityCodeFieldSpecified;
            }
            set {
                this.payerResponsibilityCodeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public PatientRelationshipCode PatientRelationship {
            get {
                return this.patientRelationshipField;
            }
            set {
                this.patientRelationshipField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PatientRelationshipSpecified {
            get {
                return this.patientRelationshipFieldSpecified;
            }
            set {
                this.patientRelationshipFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public string PersonCode {
            get {
                return this.personCodeField;
            }
            set {
                this.personCodeField = value;
            }
        }
        
        /// <remarks/>
        public string GroupName {
            get {
                return this.groupNameField;
            }
            set {
                this.groupNameField = value;
            }
        }
        
        /// <remarks/>
        public AddressType Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }
        
        /// <remarks/>
        public CommunicationNumbersType CommunicationNumbers {
            get {
                return this.communicationNumbersField;
            }
            set {
                this.communicationNumbersField = value;
            }
        }
        
        /// <remarks/>
        public ConsentCode Consent {
            get {
                return this.consentField;
            }
            set {
                this.consentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConsentSpecified {
            get {
                return this.consentFieldSpecified;
            }
            set {
                this.consentFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public string PBMMemberID {
            get {
                return this.pBMMemberIDField;
            }
            set {
                this.pBMMemberIDField = value;
            }
        }
        
        /// <remarks/>
        public NameType ResponsibleParty {
            get {
                return this.responsiblePartyField;
            }
            set {
                this.responsiblePartyField = value;
            }
        }
        
        /// <remarks/>
        public ServiceTypeCode ServiceTypeCoded {
            get {
                return this.serviceTypeCodedField;
            }
            set {
                this.serviceTypeCodedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ServiceTypeCodedSpecified {
            get {
                return this.serviceTypeCodedFieldSpecified;
            }
            set {
                this.serviceTypeCodedFieldSpecified = value;
            }
        }
    }
}
