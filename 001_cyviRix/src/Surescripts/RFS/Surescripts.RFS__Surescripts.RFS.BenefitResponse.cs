using System.Xml.Serialization;

namespace Surescripts.RFS
{
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://script.services.pmbc.com")]
    public class BenefitResponse {
        
        private BenefitResponseType responseField;
        
        private BenefitsCoordinationBenefitCheck benefitsCoordinationField;
        
        private PatientMandatoryAddressType patientField;
        
        private OptionalPharmacy1 pharmacyField;
        
        private MandatoryPrescriberChoice prescriberField;
        
        private BenefitResponslanleRiationRequestedInformation[] medicationRequestedInformationField;
        public BenefitResponseType Response {
            get {
                return this.responseField;
            }
            set {
                this.responseField = value;
            }
        }
        
        public BenefitsCoordinationBenefitCheck BenefitsCoordination {
            get {
                return this.benefitsCoordinationField;
            }
            set {
                this.benefitsCoordinationField = value;
            }
        }
        
        public PatientMandatoryAddressType Patient {
            get {
                return this.patientField;
            }
            set {
                this.patientField = value;
            }
        }
        
        public OptionalPharmacy1 Pharmacy {
            get {
                return this.pharmacyField;
            }
            set {
                this.pharmacyField = value;
            }
        }
        
        public MandatoryPrescriberChoice Prescriber {
            get {
                return this.prescriberField;
            }
            set {
                this.prescriberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("MedicationRequestedInformation")]
        public BenefitResponslanleRiationRequestedInformation[] MedicationRequestedInformation {
            get {
                return this.medicationRequestedInformationField;
            }
            set {
                this.medicationRequestedInformationField = value;
            }
        }
    }
}
