namespace Surescripts.RFS {
    using System.Xml.Serialization;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ServiceType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MTMServiceDocumentationType))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://specialized.services.pmbc.com")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GlobalServiceType {
        
        private string mTMPayerCaseIdentifierField;
        
        private object itemField;
        
        private object item1Field;
        
        private DateType effectiveDateField;
        
        private DateType expirationDateField;
        
        private string totalNumberOfEncountersApprovedField;
        
        private QualifiedCodeWithText frequencyOfEncountersApprovedField;
        
        private System.DateTime dateOfServiceField;
        
        private bool dateOfServiceFieldSpecified;
        
        private object item2Field;
        
        private object[] itemsField;
        
        private object[] items1Field;
        
        private string typeOfServiceGroupSettingField;
        
        public GlobalServiceType() {
            this.typeOfServiceGroupSettingField = "Y";
        }
        
        public string MTMPayerCaseIdentifier {
            get {
                return this.mTMPayerCaseIdentifierField;
            }
            set {
                this.mTMPayerCaseIdentifierField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("TypeOfService", typeof(QualifiedCodeWithText))]
        [System.Xml.Serialization.XmlElementAttribute("TypeOfServiceFreeText", typeof(string))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("TargetedTypeOfService", typeof(QualifiedCodeWithText))]
        [System.Xml.Serialization.XmlElementAttribute("TargetedTypeOfServiceFreeText", typeof(string))]
        public object Item1 {
            get {
                return this.item1Field;
            }
            set {
                this.item1Field = value;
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
        
        public string TotalNumberOfEncountersApproved {
            get {
                return this.totalNumberOfEncountersApprovedField;
            }
            set {
                this.totalNumberOfEncountersApprovedField = value;
            }
        }
        
        public QualifiedCodeWithText FrequencyOfEncountersApproved {
            get {
                return this.frequencyOfEncountersApprovedField;
            }
            set {
                this.frequencyOfEncountersApprovedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime DateOfService {
            get {
                return this.dateOfServiceField;
            }
            set {
                this.dateOfServiceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DateOfServiceSpecified {
            get {
                return this.dateOfServiceFieldSpecified;
            }
            set {
                this.dateOfServiceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ResultOfAction", typeof(QualifiedCodeWithText))]
        [System.Xml.Serialization.XmlElementAttribute("ResultOfActionFreeText", typeof(string))]
        public object Item2 {
            get {
                return this.item2Field;
            }
            set {
                this.item2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ReasonForMTMService", typeof(QualifiedCodeWithText))]
        [System.Xml.Serialization.XmlElementAttribute("ReasonForMTMServiceFreeText", typeof(string))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("MTMAction", typeof(QualifiedCodeWithText))]
        [System.Xml.Serialization.XmlElementAttribute("MTMActionFreeText", typeof(string))]
        public object[] Items1 {
            get {
                return this.items1Field;
            }
            set {
                this.items1Field = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute("Y")]
        public string TypeOfServiceGroupSetting {
            get {
                return this.typeOfServiceGroupSettingField;
            }
            set {
                this.typeOfServiceGroupSettingField = value;
            }
        }
    }
}
