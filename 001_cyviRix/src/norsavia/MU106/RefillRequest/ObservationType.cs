namespace norsavia.MU106.RefillRequest;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ncpdp.org/schema/SCRIPT")]
[System.Xml.Serialization.XmlRootAttribute("Observation", Namespace="http://www.ncpdp.org/schema/SCRIPT", IsNullable=false)]
public partial class ObservationType {
    
    private MeasurementType[] measurementField;
    
    private string observationNotesField;
    
    [System.Xml.Serialization.XmlElementAttribute("Measurement")]
    public MeasurementType[] Measurement {
        get {
            return this.measurementField;
        }
        set {
            this.measurementField = value;
        }
    }
    
    public string ObservationNotes {
        get {
            return this.observationNotesField;
        }
        set {
            this.observationNotesField = value;
        }
    }
}
