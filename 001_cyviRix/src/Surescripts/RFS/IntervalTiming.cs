namespace Surescripts.RFS
{
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.pmbc.com")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class IntervalTiming
    {
        private string intervalNumericValueField;

        private string variableIntervalModifierField;

        private string intervalNumericValue1Field;

        private SigCode intervalUnitsField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string IntervalNumericValue
        {
            get
            {
                return this.intervalNumericValueField;
            }
            set
            {
                this.intervalNumericValueField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string VariableIntervalModifier
        {
            get
            {
                return this.variableIntervalModifierField;
            }
            set
            {
                this.variableIntervalModifierField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("IntervalNumericValue", Order=2)]
        public string IntervalNumericValue1
        {
            get
            {
                return this.intervalNumericValue1Field;
            }
            set
            {
                this.intervalNumericValue1Field = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public SigCode IntervalUnits
        {
            get
            {
                return this.intervalUnitsField;
            }
            set
            {
                this.intervalUnitsField = value;
            }
        }
    }
}
