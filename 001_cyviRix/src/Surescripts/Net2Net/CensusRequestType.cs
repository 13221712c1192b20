using System.Xml.Serialization;

namespace Surescripts.Net2Net {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class CensusRequestType {
        
        private string changeRequestTypeField;
        
        private string returnReceiptField;
        
        private string requestReferenceNumberField;
        
        private System.DateTime censusEffectiveDateField;
        
        private bool censusEffectiveDateFieldSpecified;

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
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime CensusEffectiveDate {
            get {
                return this.censusEffectiveDateField;
            }
            set {
                this.censusEffectiveDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CensusEffectiveDateSpecified {
            get {
                return this.censusEffectiveDateFieldSpecified;
            }
            set {
                this.censusEffectiveDateFieldSpecified = value;
            }
        }
    }
}
