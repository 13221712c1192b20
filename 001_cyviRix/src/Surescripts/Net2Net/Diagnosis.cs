#pragma warning disable 1591

namespace Surescripts.Net2Net {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.surescripts.com/messaging", IsNullable=false)]
    public class Diagnosis {
        
        private string clinicalInformationQualifierField;
        
        private PrimaryDiagnosisType primaryField;
        
        private DiagnosisType secondaryField;
        
        public string ClinicalInformationQualifier {
            get {
                return this.clinicalInformationQualifierField;
            }
            set {
                this.clinicalInformationQualifierField = value;
            }
        }
        
        public PrimaryDiagnosisType Primary {
            get {
                return this.primaryField;
            }
            set {
                this.primaryField = value;
            }
        }
        
        public DiagnosisType Secondary {
            get {
                return this.secondaryField;
            }
            set {
                this.secondaryField = value;
            }
        }
    }
}

#pragma warning restore 1591
