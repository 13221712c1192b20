#pragma warning disable 1591

namespace Surescripts.Net2Net {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    public class SIGTypeRepeatingSIG {

        private string sigSequencePositionNumberField;

        private string multipleSigModifierField;

        public string SigSequencePositionNumber {
            get {
                return this.sigSequencePositionNumberField;
            }
            set {
                this.sigSequencePositionNumberField = value;
            }
        }

        public string MultipleSigModifier {
            get {
                return this.multipleSigModifierField;
            }
            set {
                this.multipleSigModifierField = value;
            }
        }
    }
}

#pragma warning restore 1591
