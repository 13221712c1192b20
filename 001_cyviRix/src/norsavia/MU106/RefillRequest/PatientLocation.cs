namespace norsavia.MU106.RefillRequest;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.ncpdp.org/schema/SCRIPT")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.ncpdp.org/schema/SCRIPT", IsNullable=false)]
public partial class PatientLocation {
    
    private string facilityUnitField;
    
    private string bedField;
    
    private string roomField;
    
    public string FacilityUnit {
        get {
            return this.facilityUnitField;
        }
        set {
            this.facilityUnitField = value;
        }
    }
    
    public string Bed {
        get {
            return this.bedField;
        }
        set {
            this.bedField = value;
        }
    }
    
    public string Room {
        get {
            return this.roomField;
        }
        set {
            this.roomField = value;
        }
    }
}
