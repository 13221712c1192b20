namespace Surescripts.RFS {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://pa-structures.services.pmbc.com")]
    public partial class PAOpenType {
        
        private string pACaseIDField;
        
        private DateType deadlineForReplyField;
        
        private PAQuestionSetGroup questionSetField;
        
        private string pANoteField;
        
        public string PACaseID {
            get {
                return this.pACaseIDField;
            }
            set {
                this.pACaseIDField = value;
            }
        }
        
        public DateType DeadlineForReply {
            get {
                return this.deadlineForReplyField;
            }
            set {
                this.deadlineForReplyField = value;
            }
        }
        
        public PAQuestionSetGroup QuestionSet {
            get {
                return this.questionSetField;
            }
            set {
                this.questionSetField = value;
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
