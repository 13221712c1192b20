namespace Surescripts.RFS
{
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.pmbc.com")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class FrequencyTiming
    {
        private string frequencyNumericValueField;

        private string variableFrequencyModifierField;

        private string frequencyNumericValue1Field;

        private SigCode frequencyUnitsField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string FrequencyNumericValue
        {
            get
            {
                return this.frequencyNumericValueField;
            }
            set
            {
                this.frequencyNumericValueField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string VariableFrequencyModifier
        {
            get
            {
                return this.variableFrequencyModifierField;
            }
            set
            {
                this.variableFrequencyModifierField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("FrequencyNumericValue", Order=2)]
        public string FrequencyNumericValue1
        {
            get
            {
                return this.frequencyNumericValue1Field;
            }
            set
            {
                this.frequencyNumericValue1Field = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public SigCode FrequencyUnits
        {
            get
            {
                return this.frequencyUnitsField;
            }
            set
            {
                this.frequencyUnitsField = value;
            }
        }
    }
}
