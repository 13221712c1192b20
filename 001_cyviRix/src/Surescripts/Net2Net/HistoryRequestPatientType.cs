using System.Xml.Serialization;

namespace Surescripts.Net2Net {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class HistoryRequestPatientType {
        
        private string patientRelationshipField;
        
        private PatientIDType identificationField;
        
        private MandatoryPatientNameType nameField;
        
        private string genderField;
        
        private DateType dateOfBirthField;
        
        private AddressType addressField;
        
        private CommunicationType[] communicationNumbersField;
        
        private PatientLocation patientLocationField;
        
        /// <remarks/>
        public string PatientRelationship {
            get {
                return this.patientRelationshipField;
            }
            set {
                this.patientRelationshipField = value;
            }
        }
        
        /// <remarks/>
        public PatientIDType Identification {
            get {
                return this.identificationField;
            }
            set {
                this.identificationField = value;
            }
        }
        
        /// <remarks/>
        public MandatoryPatientNameType Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string Gender {
            get {
                return this.genderField;
            }
            set {
                this.genderField = value;
            }
        }
        
        /// <remarks/>
        public DateType DateOfBirth {
            get {
                return this.dateOfBirthField;
            }
            set {
                this.dateOfBirthField = value;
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
        [System.Xml.Serialization.XmlArrayItemAttribute("Communication", IsNullable=false)]
        public CommunicationType[] CommunicationNumbers {
            get {
                return this.communicationNumbersField;
            }
            set {
                this.communicationNumbersField = value;
            }
        }
        
        /// <remarks/>
        public PatientLocation PatientLocation {
            get {
                return this.patientLocationField;
            }
            set {
                this.patientLocationField = value;
            }
        }
    }
}
