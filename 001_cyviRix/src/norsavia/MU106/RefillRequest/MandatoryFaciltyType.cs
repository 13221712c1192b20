namespace norsavia.MU106.RefillRequest;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ncpdp.org/schema/SCRIPT")]
public partial class MandatoryFaciltyType {
    
    private MandatoryProviderIDType identificationField;
    
    private string facilityNameField;
    
    private AddressType addressField;
    
    private CommunicationType[] communicationNumbersField;
    
    public MandatoryProviderIDType Identification {
        get {
            return this.identificationField;
        }
        set {
            this.identificationField = value;
        }
    }
    
    public string FacilityName {
        get {
            return this.facilityNameField;
        }
        set {
            this.facilityNameField = value;
        }
    }
    
    public AddressType Address {
        get {
            return this.addressField;
        }
        set {
            this.addressField = value;
        }
    }
    
    [System.Xml.Serialization.XmlArrayItemAttribute("Communication", IsNullable=false)]
    public CommunicationType[] CommunicationNumbers {
        get {
            return this.communicationNumbersField;
        }
        set {
            this.communicationNumbersField = value;
        }
    }
}
