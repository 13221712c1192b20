using System.Xml.Serialization;

namespace Surescripts.Net2Net {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class IDOptionalType {
        
        private string iDValueField;

        private string iDQualifierField;
        
        /// <remarks/>
        public string IDValue {
            get {
                return this.iDValueField;
            }
            set {
                this.iDValueField = value;
            }
        }
        
        /// <remarks/>
        public string IDQualifier {
            get {
                return this.iDQualifierField;
            }
            set {
                this.iDQualifierField = value;
            }
        }
    }
}
