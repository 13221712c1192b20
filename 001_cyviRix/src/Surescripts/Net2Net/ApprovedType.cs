#pragma warning disable 1591

namespace Surescripts.Net2Net {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class ApprovedType {
        
        private string[] approvalReasonCodeField;
        
        private string referenceNumberField;
        
        private string noteField;
        
        [System.Xml.Serialization.XmlElementAttribute("ApprovalReasonCode")]
        public string[] ApprovalReasonCode {
            get {
                return this.approvalReasonCodeField;
            }
            set {
                this.approvalReasonCodeField = value;
            }
        }
        
        public string ReferenceNumber {
            get {
                return this.referenceNumberField;
            }
            set {
                this.referenceNumberField = value;
            }
        }
        
        public string Note {
            get {
                return this.noteField;
            }
            set {
                this.noteField = value;
            }
        }
    }
}

#pragma warning restore 1591
