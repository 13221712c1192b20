using System.Xml.Serialization;

namespace Surescripts.Net2Net {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class CancelRequestType {
        
        private string changeRequestTypeField;
        
        private string returnReceiptField;
        
        private string requestReferenceNumberField;
        
        private string changeofPrescriptionStatusFlagField;
        
        /// <remarks/>
        public string ChangeRequestType {
            get {
                return this.changeRequestTypeField;
            }
            set {
                this.changeRequestTypeField = value;
            }
        }
        
        /// <remarks/>
        public string ReturnReceipt {
            get {
                return this.returnReceiptField;
            }
            set {
                this.returnReceiptField = value;
            }
        }
        
        /// <remarks/>
        public string RequestReferenceNumber {
            get {
                return this.requestReferenceNumberField;
            }
            set {
                this.requestReferenceNumberField = value;
            }
        }
        
        /// <remarks/>
        public string ChangeofPrescriptionStatusFlag {
            get {
                return this.changeofPrescriptionStatusFlagField;
            }
            set {
                this.changeofPrescriptionStatusFlagField = value;
            }
        }
    }
}
