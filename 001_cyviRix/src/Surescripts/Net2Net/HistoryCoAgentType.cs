#pragma warning disable 1591

namespace Surescripts.Net2Net {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class HistoryCoAgentType {
        
        private string coAgentIDField;
        
        private string coAgentQualifierField;
        
        public string CoAgentID {
            get {
                return this.coAgentIDField;
            }
            set {
                this.coAgentIDField = value;
            }
        }
        
        public string CoAgentQualifier {
            get {
                return this.coAgentQualifierField;
            }
            set {
                this.coAgentQualifierField = value;
            }
        }
    }
}

#pragma warning restore 1591
