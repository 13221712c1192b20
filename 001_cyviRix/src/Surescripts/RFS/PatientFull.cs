namespace Surescripts.RFS {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.lorvebex.com")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Patient))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PatientOptionalAddress))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PatientMandatoryAddress))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CFPatient))]
    public class PatientFull {
        
        private PatientID identificationField;
        
        private NameType nameField;
        
        private GenderCode genderField;
        
        private bool genderFieldSpecified;
        
        private DateType dateOfBirthField;
        
        private AddressType addressField;
        
        private CommunicationNumbersType communicationNumbersField;
        
        private PatientLocation patientLocationField;
        
        private string languageNameCodeField;
        
        private ResidenceCode residenceCodeField;
        
        private bool residenceCodeFieldSpecified;
        
        private BooleanCode pregnancyIndicatorField;
        
        private bool pregnancyIndicatorFieldSpecified;
        
        private BooleanCode smokerField;
        
        private bool smokerFieldSpecified;
        
        private CDCCode raceField;
        
        private CDCCode ethnicityField;
        
        /// <remarks/>
        public PatientID Identification {
            get {
                return this.identificationField;
            }
            set {
                this.identificationField = value;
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
        public GenderCode Gender {
            get {
                return this.genderField;
            }
            set {
                this.genderField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GenderSpecified {
            get {
                return this.genderFieldSpecified;
            }
            set {
                this.genderFieldSpecified = value;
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
        public CommunicationNumbersType CommunicationNumbers {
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
        
        /// <remarks/>
        public string LanguageNameCode {
            get {
                return this.languageNameCodeField;
            }
            set {
                this.languageNameCodeField = value;
            }
        }
        
        /// <remarks/>
        public ResidenceCode ResidenceCode {
            get {
                return this.residenceCodeField;
            }
            set {
                this.residenceCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ResidenceCodeSpecified {
            get {
                return this.residenceCodeFieldSpecified;
            }
            set {
                this.residenceCodeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public BooleanCode PregnancyIndicator {
            get {
                return this.pregnancyIndicatorField;
            }
            set {
                this.pregnancyIndicatorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PregnancyIndicatorSpecified {
            get {
                return this.pregnancyIndicatorFieldSpecified;
            }
            set {
                this.pregnancyIndicatorFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public BooleanCode Smoker {
            get {
                return this.smokerField;
            }
            set {
                this.smokerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SmokerSpecified {
            get {
                return this.smokerFieldSpecified;
            }
            set {
                this.smokerFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public CDCCode Race {
            get {
                return this.raceField;
            }
            set {
                this.raceField = value;
            }
        }
        
        /// <remarks/>
        public CDCCode Ethnicity {
            get {
                return this.ethnicityField;
            }
            set {
                this.ethnicityField = value;
            }
        }
    }
}
