namespace Surescripts.RFS {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://pa-structures.services.pmbc.com")]
    public partial class PACancelRequestStructure {
        
        private string pACaseIDField;
        
        private ReasonCode13 cancelReasonCodeField;
        
        private bool cancelReasonCodeFieldSpecified;
        
        private BooleanCode isPatientNotifiedField;
        
        private bool isPatientNotifiedFieldSpecified;
        
        private string pANoteField;
        
        public string PACaseID {
            get {
                return this.pACaseIDField;
            }
            set {
                this.pACaseIDField = value;
            }
        }
        
        public ReasonCode13 CancelReasonCode {
            get {
                return this.cancelReasonCodeField;
            }
            set {
                this.cancelReasonCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CancelReasonCodeSpecified {
            get {
                return this.cancelReasonCodeFieldSpecified;
            }
            set {
                this.cancelReasonCodeFieldSpecified = value;
            }
        }
        
        public BooleanCode IsPatientNotified {
            get {
                return this.isPatientNotifiedField;
            }
            set {
                this.isPatientNotifiedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsPatientNotifiedSpecified {
            get {
                return this.isPatientNotifiedFieldSpecified;
            }
            set {
                this.isPatientNotifiedFieldSpecified = value;
            }
        }
        
        public string PANote {
            get {
                return this.pANoteField;
            }
            set {
                this.pANoteField = value;
            }
        }
    }
}
