namespace Surescripts.RFS {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.lorvebex.com")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PrescriberGeneralChoice))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PrescriberChoice))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(OptionalPrescriberChoice))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MandatoryPrescriberChoice))]
    public class HistoryPrescriberChoice {
        
        private object itemField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("NonVeterinarian", typeof(HistoryPrescriber))]
        [System.Xml.Serialization.XmlElementAttribute("Veterinarian", typeof(VetPrescriberMirrorHistoryPrescriber))]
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
