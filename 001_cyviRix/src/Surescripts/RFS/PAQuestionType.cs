namespace Surescripts.RFS {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://pa-structures.services.pmbc.com")]
    public partial class PAQuestionType {
        
        private object itemField;
        
        [System.Xml.Serialization.XmlElementAttribute("Date", typeof(DateTypeFlag))]
        [System.Xml.Serialization.XmlElementAttribute("FreeText", typeof(PAFreeTextTypeBasic))]
        [System.Xml.Serialization.XmlElementAttribute("Numeric", typeof(PANumericTypeBasic))]
        [System.Xml.Serialization.XmlElementAttribute("Select", typeof(PASelectType))]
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
