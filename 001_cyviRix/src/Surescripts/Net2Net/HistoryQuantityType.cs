#pragma warning disable 1591

namespace Surescripts.Net2Net {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    [System.Xml.Serialization.XmlRootAttribute("Quantity", Namespace="http://www.surescripts.com/messaging", IsNullable=false)]
    public class HistoryQuantityType {
        
        private string valueField;
        
        private string codeListQualifierField;

        private string unitSourceCodeField;

        private string potencyUnitCodeField;
        
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        public string CodeListQualifier {
            get {
                return this.codeListQualifierField;
            }
            set {
                this.codeListQualifierField = value;
            }
        }

        public string UnitSourceCode {
            get {
                return this.unitSourceCodeField;
            }
            set {
                this.unitSourceCodeField = value;
            }
        }

        public string PotencyUnitCode {
            get {
                return this.potencyUnitCodeField;
            }
            set {
                this.potencyUnitCodeField = value;
            }
        }
    }
}

#pragma warning restore 1591
