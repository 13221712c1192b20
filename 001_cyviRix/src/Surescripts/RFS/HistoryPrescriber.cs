namespace Surescripts.RFS {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.lorvebex.com")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PrescriberGeneral))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OptionalPrescriber))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Prescriber))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MandatoryPrescriber))]
    public class HistoryPrescriber {
        
        private NonVeterinarianID identificationField;
        
        private string specialtyField;
        
        private string clinicNameField;
        
        private NameType nameField;
        
        private AddressType addressField;
        
        private NameType prescriberAgentField;
        
        private CommunicationNumbersType communicationNumbersField;
        
        /// <remarks/>
        public NonVeterinarianID Identification {
            get {
                return this.identificationField;
            }
            set {
                this.identificationField = value;
            }
        }
        
        /// <remarks/>
        public string Specialty {
            get {
                return this.specialtyField;
            }
            set {
                this.specialtyField = value;
            }
        }
        
        /// <remarks/>
        public string ClinicName {
            get {
                return this.clinicNameField;
            }
            set {
                this.clinicNameField = value;
            }
        }
        
        /// <remarks/>
        public NameType Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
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
        public NameType PrescriberAgent {
            get {
                return this.prescriberAgentField;
            }
            set {
                this.prescriberAgentField = value;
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
    }
}
