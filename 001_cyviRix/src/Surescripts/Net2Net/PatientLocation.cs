using System.Xml.Serialization;

namespace Surescripts.Net2Net {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.surescripts.com/messaging")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.surescripts.com/messaging", IsNullable=false)]
    public class PatientLocation {
        
        private string facilityUnitField;
        
        private string bedField;
        
        private string roomField;
        
        /// <remarks/>
        public string FacilityUnit {
            get {
                return this.facilityUnitField;
            }
            set {
                this.facilityUnitField = value;
            }
        }
        
        /// <remarks/>
        public string Bed {
            get {
                return this.bedField;
            }
            set {
                this.bedField = value;
            }
        }
        
        /// <remarks/>
        public string Room {
            get {
                return this.roomField;
            }
            set {
                this.roomField = value;
            }
        }
    }
}
