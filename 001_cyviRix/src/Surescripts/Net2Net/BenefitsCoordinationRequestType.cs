using System.Xml.Serialization;

namespace Surescripts.Net2Net {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.surescripts.com/messaging")]
    public class BenefitsCoordinationRequestType {
        
        private PayerIDType payerIdentificationField;
        
        private string payerNameField;
        
        private string serviceTypeCodedField;
        
        private string cardholderIDField;
        
        private OptionalNameType responsiblePartyField;
        
        private string groupIDField;
        
        private DateType[] itemsField;
        
        private ItemsChoiceType5[] itemsElementNameField;
        
        private string consentField;
        
        private string pBMMemberIDField;
        
        /// <remarks/>
        public PayerIDType PayerIdentification {
            get {
                return this.payerIdentificationField;
            }
            set {
                this.payerIdentificationField = value;
            }
        }
        
        /// <remarks/>
        public string PayerName {
            get {
                return this.payerNameField;
            }
            set {
                this.payerNameField = value;
            }
        }
        
        /// <remarks/>
        public string ServiceTypeCoded {
            get {
                return this.serviceTypeCodedField;
            }
            set {
                this.serviceTypeCodedField = value;
            }
        }
        
        /// <remarks/>
        public string CardholderID {
            get {
                return this.cardholderIDField;
            }
            set {
                this.cardholderIDField = value;
            }
        }
        
        /// <remarks/>
        public OptionalNameType ResponsibleParty {
            get {
                return this.responsiblePartyField;
            }
            set {
                this.responsiblePartyField = value;
            }
        }
        
        /// <remarks/>
        public string GroupID {
            get {
                return this.groupIDField;
            }
            set {
                this.groupIDField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("EffectiveDate", typeof(DateType))]
        [System.Xml.Serialization.XmlElementAttribute("ExpirationDate", typeof(DateType))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public DateType[] Items {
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
        public ItemsChoiceType5[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }
        
        /// <remarks/>
        public string Consent {
            get {
                return this.consentField;
            }
            set {
                this.consentField = value;
            }
        }
        
        /// <remarks/>
        public string PBMMemberID {
            get {
                return this.pBMMemberIDField;
            }
            set {
                this.pBMMemberIDField = value;
            }
        }
    }
}
