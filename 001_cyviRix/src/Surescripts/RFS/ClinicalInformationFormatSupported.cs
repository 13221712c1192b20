namespace Surescripts.RFS {
    using System.Xml.Serialization;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.pmbc.com")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ClinicalInformationFormatSupported {
        
        private string[] cCRField;
        
        private string[] cDAField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Version", IsNullable=false)]
        public string[] CCR {
            get {
                return this.cCRField;
            }
            set {
                this.cCRField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("TemplateID", IsNullable=false)]
        public string[] CDA {
            get {
                return this.cDAField;
            }
            set {
                this.cDAField = value;
            }
        }
    }
}
