namespace norsavia.MU106.RefillRequest;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ncpdp.org/schema/SCRIPT")]
public partial class PatientType {
    
    private string patientRelationshipField;
    
    private PatientIDType identificationField;
    
    private MandatoryPatientNameType nameField;
    
    private string genderField;
    
    private DateType dateOfBirthField;
    
    private AddressType addressField;
    
    private CommunicationType[] communicationNumbersField;
    
    private PatientLocation patientLocationField;
    
    public string PatientRelationship {
        get {
            return this.patientRelationshipField;
        }
        set {
            this.patientRelationshipField = value;
        }
    }
    
    public PatientIDType Identification {
        get {
            return this.identificationField;
        }
        set {
            this.identificationField = value;
        }
    }
    
    public MandatoryPatientNameType Name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
    
    public string Gender {
        get {
            return this.genderField;
        }
        set {
            this.genderField = value;
        }
    }
    
    public DateType DateOfBirth {
        get {
            return this.dateOfBirthField;
        }
        set {
            this.dateOfBirthField = value;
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
    
    public PatientLocation PatientLocation {
        get {
            return this.patientLocationField;
        }
        set {
            this.patientLocationField = value;
        }
    }
}
