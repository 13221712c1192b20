namespace Surescripts.RFS {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://script.services.pmbc.com")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class BenefitResponslanleRiationRequestedInformation {

        private PrescribedMedicationBenefitCheckDrugOnly medicationRequestedField;

        private BenefitResponslanleRiationRequestedInformationPatientSpecificPricingCoverages[] patientSpecificPricingCoveragesField;

        private BenefitResponslanleRiationRequestedInformationRepresentativeFormularyCoverage representativeFormularyCoverageField;

        private BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformation[] alternativeMedicationInformationField;

        public PrescribedMedicationBenefitCheckDrugOnly MedicationRequested {
            get {
                return this.medicationRequestedField;
            }
            set {
                this.medicationRequestedField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PatientSpecificPricingCoverages")]
        public BenefitResponslanleRiationRequestedInformationPatientSpecificPricingCoverages[] PatientSpecificPricingCoverages {
            get {
                return this.patientSpecificPricingCoveragesField;
            }
            set {
                this.patientSpecificPricingCoveragesField = value;
            }
        }

        public BenefitResponslanleRiationRequestedInformationRepresentativeFormularyCoverage RepresentativeFormularyCoverage {
            get {
                return this.representativeFormularyCoverageField;
            }
            set {
                this.representativeFormularyCoverageField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("AlternativlanleRiationInformation")]
        public BenefitResponslanleRiationRequestedInformationAlternativlanleRiationInformation[] AlternativeMedicationInformation {
            get {
                return this.alternativeMedicationInformationField;
            }
            set {
                this.alternativeMedicationInformationField = value;
            }
        }
    }

}
