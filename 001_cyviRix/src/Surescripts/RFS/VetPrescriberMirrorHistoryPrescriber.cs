namespace Surescripts.RFS {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.lorvebex.com")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VetPrescriberMirrorPrescriberGeneral))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VetPrescriberMirrorPrescriber))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VetPrescriberMirrorOptionalPrescriber))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VetPrescriberMirrorMandatoryPrescriber))]
    public class VetPrescriberMirrorHistoryPrescriber {
        
        private VeterinarianID identificationField;
        
        private VeterinarianSpecialtyCode specialtyField;
        
        private string clinicNameField;
        
        private NameType nameField;
        
        private AddressType addressField;
        
        private NameType prescriberAgentField;
        
        private CommunicationNumbersType communicationNumbersField;
        
        /// <remarks/>
        public VeterinarianID Identification {
            get {
                return this.identificationField;
            }
            set {
                this.identificationField = value;
            }
        }
        
        /// <remarks/>
        public VeterinarianSpecialtyCode Specialty {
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
