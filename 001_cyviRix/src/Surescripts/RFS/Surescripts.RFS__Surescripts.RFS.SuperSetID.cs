using System.Xml.Serialization;

namespace Surescripts.RFS
{
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VeterinarianID))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SupervisorID))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PharmacyID))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PharmacistID))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PayerID))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PatientID))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(NonVeterinarianID))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(HistorySourceID))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(FacilityID))]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://datatypes.services.pmbc.com")]
    public abstract class SuperSetID {
        
        private string nCPDPIDField;
        
        private string stateLicenseNumberField;
        
        private string medicareNumberField;
        
        private string medicaidNumberField;
        
        private string uPINField;
        
        private string facilityIDField;
        
        private string payerIDField;
        
        private string processorIdentificationNumberField;
        
        private string bINLocationNumberField;
        
        private string medicalRecordIdentificationNumberEHRField;
        
        private string patientAccountNumberField;
        
        private string dEANumberField;
        
        private string hINField;
        
        private string nAICCodeField;
        
        private string socialSecurityField;
        
        private string nPIField;
        
        private string priorAuthorizationField;
        
        private string certificateToPrescribeField;
        
        private string data2000WaiverIDField;
        
        private string mutuallyDefinedField;
        
        private string standardUniqueHealthPlanIdentifierField;
        public string NCPDPID {
            get {
                return this.nCPDPIDField;
            }
            set {
                this.nCPDPIDField = value;
            }
        }
        
        public string StateLicenseNumber {
            get {
                return this.stateLicenseNumberField;
            }
            set {
                this.stateLicenseNumberField = value;
            }
        }
        
        public string MedicareNumber {
            get {
                return this.medicareNumberField;
            }
            set {
                this.medicareNumberField = value;
            }
        }
        
        public string MedicaidNumber {
            get {
                return this.medicaidNumberField;
            }
            set {
                this.medicaidNumberField = value;
            }
        }
        
        public string UPIN {
            get {
                return this.uPINField;
            }
            set {
                this.uPINField = value;
            }
        }
        
        public string FacilityID {
            get {
                return this.facilityIDField;
            }
            set {
                this.facilityIDField = value;
            }
        }
        
        public string PayerID {
            get {
                return this.payerIDField;
            }
            set {
                this.payerIDField = value;
            }
        }
        
        public string ProcessorIdentificationNumber {
            get {
                return this.processorIdentificationNumberField;
            }
            set {
                this.processorIdentificationNumberField = value;
            }
        }
        
        public string BINLocationNumber {
            get {
                return this.bINLocationNumberField;
            }
            set {
                this.bINLocationNumberField = value;
            }
        }
        
        public string MedicalRecordIdentificationNumberEHR {
            get {
                return this.medicalRecordIdentificationNumberEHRField;
            }
            set {
                this.medicalRecordIdentificationNumberEHRField = value;
            }
        }
        
        public string PatientAccountNumber {
            get {
                return this.patientAccountNumberField;
            }
            set {
                this.patientAccountNumberField = value;
            }
        }
        
        public string DEANumber {
            get {
                return this.dEANumberField;
            }
            set {
                this.dEANumberField = value;
            }
        }
        
        public string HIN {
            get {
                return this.hINField;
            }
            set {
                this.hINField = value;
            }
        }
        
        public string NAICCode {
            get {
                return this.nAICCodeField;
            }
            set {
                this.nAICCodeField = value;
            }
        }
        
        public string SocialSecurity {
            get {
                return this.socialSecurityField;
            }
            set {
                this.socialSecurityField = value;
            }
        }
        
        public string NPI {
            get {
                return this.nPIField;
            }
            set {
                this.nPIField = value;
            }
        }
        
        public string PriorAuthorization {
            get {
                return this.priorAuthorizationField;
            }
            set {
                this.priorAuthorizationField = value;
            }
        }
        
        public string CertificateToPrescribe {
            get {
                return this.certificateToPrescribeField;
            }
            set {
                this.certificateToPrescribeField = value;
            }
        }
        
        public string Data2000WaiverID {
            get {
                return this.data2000WaiverIDField;
            }
            set {
                this.data2000WaiverIDField = value;
            }
        }
        
        public string MutuallyDefined {
            get {
                return this.mutuallyDefinedField;
            }
            set {
                this.mutuallyDefinedField = value;
            }
        }
        
        public string StandardUniqueHealthPlanIdentifier {
            get {
                return this.standardUniqueHealthPlanIdentifierField;
            }
            set {
                this.standardUniqueHealthPlanIdentifierField = value;
            }
        }
    }
}
