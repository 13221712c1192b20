namespace Surescripts.RFS
{
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(IngredientLotNotUsed))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CFIngredientLotNotUsed))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CFIngredient))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://datatypes.services.pmbc.com")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class Ingredient
    {
        private string compoundIngredientItemDescriptionField;

        private ProductQualifiersCodeExtended itemNumberField;

        private bool itemNumberFieldSpecified;

        private Strength strengthField;

        private NCICode dEAScheduleField;

        private LotNumber[] lotNumberField;

        public string CompoundIngredientItemDescription
        {
            get
            {
                return this.compoundIngredientItemDescriptionField;
            }
            set
            {
                this.compoundIngredientItemDescriptionField = value;
            }
        }

        public ProductQualifiersCodeExtended ItemNumber
        {
            get
            {
                return this.itemNumberField;
            }
            set
            {
                this.itemNumberField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ItemNumberSpecified
        {
            get
            {
                return this.itemNumberFieldSpecified;
            }
            set
            {
                this.itemNumberFieldSpecified = value;
            }
        }

        public Strength Strength
        {
            get
            {
                return this.strengthField;
            }
            set
            {
                this.strengthField = value;
            }
        }

        public NCICode DEASchedule
        {
            get
            {
                return this.dEAScheduleField;
            }
            set
            {
                this.dEAScheduleField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("LotNumber")]
        public LotNumber[] LotNumber
        {
            get
            {
                return this.lotNumberField;
            }
            set
            {
                this.lotNumberField = value;
            }
        }
    }
}
