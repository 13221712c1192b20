namespace Surescripts.RFS
{
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.pmbc.com")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AdministrationTiming
    {
        private string administrationTimingNumericValueField;

        private string variableAdministrationTimingModifierField;

        private string administrationTimingNumericValue1Field;

        private SigCode administrationTimingUnitsField;

        private SigCode administrationTimingModifierField;

        private SigCode administrationTimingEventField;

        private string administrationTimingClarifyingFreeTextField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string AdministrationTimingNumericValue
        {
            get
            {
                return this.administrationTimingNumericValueField;
            }
            set
            {
                this.administrationTimingNumericValueField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string VariableAdministrationTimingModifier
        {
            get
            {
                return this.variableAdministrationTimingModifierField;
            }
            set
            {
                this.variableAdministrationTimingModifierField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("AdministrationTimingNumericValue", Order=2)]
        public string AdministrationTimingNumericValue1
        {
            get
            {
                return this.administrationTimingNumericValue1Field;
            }
            set
            {
                this.administrationTimingNumericValue1Field = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public SigCode AdministrationTimingUnits
        {
            get
            {
                return this.administrationTimingUnitsField;
            }
            set
            {
                this.administrationTimingUnitsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public SigCode AdministrationTimingModifier
        {
            get
            {
                return this.administrationTimingModifierField;
            }
            set
            {
                this.administrationTimingModifierField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public SigCode AdministrationTimingEvent
        {
            get
            {
                return this.administrationTimingEventField;
            }
            set
            {
                this.administrationTimingEventField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string AdministrationTimingClarifyingFreeText
        {
            get
            {
                return this.administrationTimingClarifyingFreeTextField;
            }
            set
            {
                this.administrationTimingClarifyingFreeTextField = value;
            }
        }
    }
}
