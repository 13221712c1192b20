using System.Xml.Serialization;

namespace Surescripts.RFS
{
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.pmbc.com")]
    public class FormularyAndCoverage {
        
        private CoverageFactors coverageFactorsField;
        
        private CopayFactors[] copayFactorsField;
        
        private string formularyStatusField;
        
        private string formularyStatusTextField;
        public CoverageFactors CoverageFactors {
            get {
                return this.coverageFactorsField;
            }
            set {
                this.coverageFactorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CopayFactors")]
        public CopayFactors[] CopayFactors {
            get {
                return this.copayFactorsField;
            }
            set {
                this.copayFactorsField = value;
            }
        }
        
        public string FormularyStatus {
            get {
                return this.formularyStatusField;
            }
            set {
                this.formularyStatusField = value;
            }
        }
        
        public string FormularyStatusText {
            get {
                return this.formularyStatusTextField;
            }
            set {
                this.formularyStatusTextField = value;
            }
        }
    }
}
