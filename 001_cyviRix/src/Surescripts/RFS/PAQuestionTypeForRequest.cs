namespace Surescripts.RFS {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://pa-structures.services.pmbc.com")]
    public partial class PAQuestionTypeForRequest {
        
        private object itemField;
        
        [System.Xml.Serialization.XmlElementAttribute("Date", typeof(PADateTypeForRequest))]
        [System.Xml.Serialization.XmlElementAttribute("FreeText", typeof(PAAnswerForTextType))]
        [System.Xml.Serialization.XmlElementAttribute("Numeric", typeof(PANumericChoiceForPARequest))]
        [System.Xml.Serialization.XmlElementAttribute("Select", typeof(PASelectTypeForRequest))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }
}
