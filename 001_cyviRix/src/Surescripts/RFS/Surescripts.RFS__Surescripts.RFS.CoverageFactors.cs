using System.Xml.Serialization;

namespace Surescripts.RFS
{
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.pmbc.com")]
    public class CoverageFactors {
        
        private AgeLimit[] ageLimitField;
        
        private CoverageMessage[] coverageMessageField;
        
        private GenderCode[] genderLimitField;
        
        private BooleanCode priorAuthorizationRequiredField;
        
        private bool priorAuthorizationRequiredFieldSpecified;
        
        private QuantityLimit[] quantityLimitField;
        
        private ResourceLink[] resourceLinkField;
        
        private StepDrug[] stepDrugField;
        
        private BooleanCode stepTherapyField;
        
        private bool stepTherapyFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute("AgeLimit")]
        public AgeLimit[] AgeLimit {
            get {
                return this.ageLimitField;
            }
            set {
                this.ageLimitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CoverageMessage")]
        public CoverageMessage[] CoverageMessage {
            get {
                return this.coverageMessageField;
            }
            set {
                this.coverageMessageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("GenderLimit")]
        public GenderCode[] GenderLimit {
            get {
                return this.genderLimitField;
            }
            set {
                this.genderLimitField = value;
            }
        }
        
        public BooleanCode PriorAuthorizationRequired {
            get {
                return this.priorAuthorizationRequiredField;
            }
            set {
                this.priorAuthorizationRequiredField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PriorAuthorizationRequiredSpecified {
            get {
                return this.priorAuthorizationRequiredFieldSpecified;
            }
            set {
                this.priorAuthorizationRequiredFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("QuantityLimit")]
        public QuantityLimit[] QuantityLimit {
            get {
                return this.quantityLimitField;
            }
            set {
                this.quantityLimitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ResourceLink")]
        public ResourceLink[] ResourceLink {
            get {
                return this.resourceLinkField;
            }
            set {
                this.resourceLinkField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("StepDrug")]
        public StepDrug[] StepDrug {
            get {
                return this.stepDrugField;
            }
            set {
                this.stepDrugField = value;
            }
        }
        
        public BooleanCode StepTherapy {
            get {
                return this.stepTherapyField;
            }
            set {
                this.stepTherapyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StepTherapySpecified {
            get {
                return this.stepTherapyFieldSpecified;
            }
            set {
                this.stepTherapyFieldSpecified = value;
            }
        }

        
    }
}
