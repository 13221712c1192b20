namespace norsavia.MU106.RefillRequest;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.ncpdp.org/schema/SCRIPT")]
[System.Xml.Serialization.XmlRootAttribute("Allergy", Namespace="http://www.ncpdp.org/schema/SCRIPT", IsNullable=false)]
public partial class AllergyType {
    
    private string noKnownAllergiesField;
    
    private string sourceOfInformationField;
    
    private DateType effectiveDateField;
    
    private DateType expirationDateField;
    
    private AllergyTypeAdverseEvent adverseEventField;
    
    private AllergyTypeDrugProductCoded drugProductCodedField;
    
    private AllergyTypeReactionCoded reactionCodedField;
    
    private AllergyTypeSeverityCoded severityCodedField;
    
    public string NoKnownAllergies {
        get {
            return this.noKnownAllergiesField;
        }
        set {
            this.noKnownAllergiesField = value;
        }
    }
    
    public string SourceOfInformation {
        get {
            return this.sourceOfInformationField;
        }
        set {
            this.sourceOfInformationField = value;
        }
    }
    
    public DateType EffectiveDate {
        get {
            return this.effectiveDateField;
        }
        set {
            this.effectiveDateField = value;
        }
    }
    
    public DateType ExpirationDate {
        get {
            return this.expirationDateField;
        }
        set {
            this.expirationDateField = value;
        }
    }
    
    public AllergyTypeAdverseEvent AdverseEvent {
        get {
            return this.adverseEventField;
        }
        set {
            this.adverseEventField = value;
        }
    }
    
    public AllergyTypeDrugProductCoded DrugProductCoded {
        get {
            return this.drugProductCodedField;
        }
        set {
            this.drugProductCodedField = value;
        }
    }
    
    public AllergyTypeReactionCoded ReactionCoded {
        get {
            return this.reactionCodedField;
        }
        set {
            this.reactionCodedField = value;
        }
    }
    
    public AllergyTypeSeverityCoded SeverityCoded {
        get {
            return this.severityCodedField;
        }
        set {
            this.severityCodedField = value;
        }
    }
}
