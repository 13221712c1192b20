#pragma warning disable 1591

namespace Surescripts.Net2Net {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class HistoryPrescriberType {
        
        private OptionalProviderIDType identificationField;
        
        private string specialtyField;
        
        private string clinicNameField;
        
        private OptionalNameType nameField;
        
        private AddressType addressField;

        private OptionalNameType prescriberAgentField;

        private CommunicationType[] communicationNumbersField;
        
        public OptionalProviderIDType Identification {
            get {
                return this.identificationField;
            }
            set {
                this.identificationField = value;
            }
        }
        
        public string Specialty {
            get {
                return this.specialtyField;
            }
            set {
                this.specialtyField = value;
            }
        }
        
        public string ClinicName {
            get {
                return this.clinicNameField;
            }
            set {
                this.clinicNameField = value;
            }
        }
        
        public OptionalNameType Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public AddressType Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }

        public OptionalNameType PrescriberAgent {
            get {
                return this.prescriberAgentField;
            }
            set {
                this.prescriberAgentField = value;
            }
        }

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

#pragma warning restore 1591
