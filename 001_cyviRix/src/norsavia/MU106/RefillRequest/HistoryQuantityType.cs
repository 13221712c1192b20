namespace norsavia.MU106.RefillRequest;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ncpdp.org/schema/SCRIPT")]
[System.Xml.Serialization.XmlRootAttribute("Quantity", Namespace="http://www.ncpdp.org/schema/SCRIPT", IsNullable=false)]
public partial class HistoryQuantityType {
    
    private string valueField;
    
    private string codeListQualifierField;
    
    private string unitSourceCodeField;
    
    private string potencyUnitCodeField;
    
    public string Value {
        get {
            return this.valueField;
        }
        set {
            this.valueField = value;
        }
    }
    
    public string CodeListQualifier {
        get {
            return this.codeListQualifierField;
        }
        set {
            this.codeListQualifierField = value;
        }
    }
    
    public string UnitSourceCode {
        get {
            return this.unitSourceCodeField;
        }
        set {
            this.unitSourceCodeField = value;
        }
    }
    
    public string PotencyUnitCode {
        get {
            return this.potencyUnitCodeField;
        }
        set {
            this.potencyUnitCodeField = value;
        }
    }
}
