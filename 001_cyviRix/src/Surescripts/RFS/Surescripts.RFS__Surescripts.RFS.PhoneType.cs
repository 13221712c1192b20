using System.Xml.Serialization;

namespace Surescripts.RFS
{
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://datatypes.services.pmbc.com")]
    public class PhoneType {
        
        private string numberField;
        
        private string extensionField;
        
        private BooleanCode supportsSMSField;
        
        private bool supportsSMSFieldSpecified;
        public string Number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        public string Extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
            }
        }
        
        public BooleanCode SupportsSMS {
            get {
                return this.supportsSMSField;
            }
            set {
                this.supportsSMSField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SupportsSMSSpecified {
            get {
                return this.supportsSMSFieldSpecified;
            }
            set {
                this.supportsSMSFieldSpecified = value;
            }
        }
    }
}
