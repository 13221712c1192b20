using System.Xml.Serialization;

namespace Surescripts.Net2Net {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class OptionalPrescriberType {
        
        private MandatoryProviderIDType identificationField;
        
        private string specialtyField;
        
        private string clinicNameField;
        
        private MandatoryNameType nameField;
        
        private AddressType addressField;
        
        private OptionalNameType prescriberAgentField;
        
        private CommunicationType[] communicationNumbersField;
        
        /// <remarks/>
        public MandatoryProviderIDType Identification {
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
        public MandatoryNameType Name {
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
        public OptionalNameType PrescriberAgent {
            get {
                return this.prescriberAgentField;
            }
            set {
                this.prescriberAgentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Communication", IsNullable=false)]
        public CommunicationType[] CommunicationNumbers {
            get {
                return this.communicationNumbersField;
            }
            set {
                this.communicationNumbersField = value;
            }
        }
    }
}
