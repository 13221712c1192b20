namespace Surescripts.RFS {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://pa-structures.services.pmbc.com")]
    public partial class PAResponseChoiceTypeForAppeal {
        
        private object itemField;
        
        [System.Xml.Serialization.XmlElementAttribute("Approved", typeof(PAApprovedDetailForAppeal))]
        [System.Xml.Serialization.XmlElementAttribute("Closed", typeof(PAReasonClosedCodeTypeForAppeal))]
        [System.Xml.Serialization.XmlElementAttribute("Denied", typeof(PADeniedTypeForAppeal))]
        [System.Xml.Serialization.XmlElementAttribute("Open", typeof(PAOpenTypeResponseForAppeal))]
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
