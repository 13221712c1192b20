using System.Xml.Serialization;

namespace Surescripts.Net2Net {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class PatientIDType {
        
        private string[] itemsField;
        
        private ItemsChoiceType1[] itemsElementNameField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("PayerID", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("MedicareNumber", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("MedicaidNumber", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("SocialSecurity", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("HIN", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("StateLicenseNumber", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("DEANumber", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("UPIN", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("FacilityID", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("FileID", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("BINLocationNumber", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("PromotionNumber", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("ProcessorIdentificationNumber", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("IndividualPolicyNumber", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("NAICCode", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("PatientAccountNumber", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("DentistLicenseNumber", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("NCPDPID", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("NPI", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("PPONumber", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("SecondaryCoverage", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Commercial", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("PriorAuthorization", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("MedicalRecordIdentificationNumberEHR", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("MutuallyDefined", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public string[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemsChoiceType1[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }
    }
}
