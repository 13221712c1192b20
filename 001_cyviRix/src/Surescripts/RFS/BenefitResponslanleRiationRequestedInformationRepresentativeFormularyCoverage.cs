namespace Surescripts.RFS
{
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://script.services.pmbc.com")]
    public class BenefitResponslanleRiationRequestedInformationRepresentativeFormularyCoverage {
        
        private IDStatusCode copayIDStatusCodeField;
        
        private IDStatusCode coverageIDStatusCodeField;
        
        private IDStatusCode alternativeIDStatusCodeField;
        
        private FormularyAndCoverage formularyAndCoverageField;
        
        private string relativeCostField;
        
        private string relativeCostLimitField;
        
        private Otc oTCField;
        
        private BooleanCode supplyField;
        
        private BooleanCode genericField;
        
        public IDStatusCode CopayIDStatusCode {
            get {
                return this.copayIDStatusCodeField;
            }
            set {
                this.copayIDStatusCodeField = value;
            }
        }
        
        public IDStatusCode CoverageIDStatusCode {
            get {
                return this.coverageIDStatusCodeField;
            }
            set {
                this.coverageIDStatusCodeField = value;
            }
        }
        
        public IDStatusCode AlternativeIDStatusCode {
            get {
                return this.alternativeIDStatusCodeField;
            }
            set {
                this.alternativeIDStatusCodeField = value;
            }
        }
        
        public FormularyAndCoverage FormularyAndCoverage {
            get {
                return this.formularyAndCoverageField;
            }
            set {
                this.formularyAndCoverageField = value;
            }
        }
        
        public string RelativeCost {
            get {
                return this.relativeCostField;
            }
            set {
                this.relativeCostField = value;
            }
        }
        
        public string RelativeCostLimit {
            get {
                return this.relativeCostLimitField;
            }
            set {
                this.relativeCostLimitField = value;
            }
        }
        
        public Otc OTC {
            get {
                return this.oTCField;
            }
            set {
                this.oTCField = value;
            }
        }
        
        public BooleanCode Supply {
            get {
                return this.supplyField;
            }
            set {
                this.supplyField = value;
            }
        }
        
        public BooleanCode Generic {
            get {
                return this.genericField;
            }
            set {
                this.genericField = value;
            }
        }
    }
}
