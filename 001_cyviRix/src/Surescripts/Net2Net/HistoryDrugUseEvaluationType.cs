#pragma warning disable 1591

namespace Surescripts.Net2Net {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class HistoryDrugUseEvaluationType {
        
        private string serviceReasonCodeField;
        
        private string professionalServiceCodeField;
        
        private string serviceResultCodeField;
        
        private HistoryCoAgentType coAgentField;
        
        private string clinicalSignificanceCodeField;
        
        private string acknowledgementReasonField;
        
        public string ServiceReasonCode {
            get {
                return this.serviceReasonCodeField;
            }
            set {
                this.serviceReasonCodeField = value;
            }
        }
        
        public string ProfessionalServiceCode {
            get {
                return this.professionalServiceCodeField;
            }
            set {
                this.professionalServiceCodeField = value;
            }
        }
        
        public string ServiceResultCode {
            get {
                return this.serviceResultCodeField;
            }
            set {
                this.serviceResultCodeField = value;
            }
        }
        
        public HistoryCoAgentType CoAgent {
            get {
                return this.coAgentField;
            }
            set {
                this.coAgentField = value;
            }
        }
        
        public string ClinicalSignificanceCode {
            get {
                return this.clinicalSignificanceCodeField;
            }
            set {
                this.clinicalSignificanceCodeField = value;
            }
        }
        
        public string AcknowledgementReason {
            get {
                return this.acknowledgementReasonField;
            }
            set {
                this.acknowledgementReasonField = value;
            }
        }
    }
}

#pragma warning restore 1591
