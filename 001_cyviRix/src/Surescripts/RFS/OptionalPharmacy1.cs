namespace Surescripts.RFS {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.lorvebex.com")]
    public class OptionalPharmacy1 {
        
        private PharmacyType1 pharmacyTypeField;
        
        private bool pharmacyTypeFieldSpecified;
        
        private PharmacyID identificationField;
        
        private string specialtyField;
        
        private NameType pharmacistField;
        
        private string businessNameField;
        
        private AddressType addressField;
        
        private CommunicationNumbersType communicationNumbersField;
        
        /// <remarks/>
        public PharmacyType1 PharmacyType {
            get {
                return this.pharmacyTypeField;
            }
            set {
                this.pharmacyTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PharmacyTypeSpecified {
            get {
                return this.pharmacyTypeFieldSpecified;
            }
            set {
                this.pharmacyTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public PharmacyID Identification {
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
        public NameType Pharmacist {
            get {
                return this.pharmacistField;
            }
            set {
                this.pharmacistField = value;
            }
        }
        
        /// <remarks/>
        public string BusinessName {
            get {
                return this.businessNameField;
            }
            set {
                this.businessNameField = value;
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
    }
}
