using System.Xml.Serialization;

namespace Surescripts.RFS
{
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CommunicationNumbersTypeRestricted))]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://datatypes.services.pmbc.com")]
    public class CommunicationNumbersType {
        
        private PhoneType primaryTelephoneField;
        
        private PhoneType[] beeperField;
        
        private string[] electronicMailField;
        
        private PhoneType[] faxField;
        
        private PhoneType[] homeTelephoneField;
        
        private PhoneType[] workTelephoneField;
        
        private PhoneType[] otherTelephoneField;
        public PhoneType PrimaryTelephone {
            get {
                return this.primaryTelephoneField;
            }
            set {
                this.primaryTelephoneField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Beeper")]
        public PhoneType[] Beeper {
            get {
                return this.beeperField;
            }
            set {
                this.beeperField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ElectronicMail")]
        public string[] ElectronicMail {
            get {
                return this.electronicMailField;
            }
            set {
                this.electronicMailField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Fax")]
        public PhoneType[] Fax {
            get {
                return this.faxField;
            }
            set {
                this.faxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("HomeTelephone")]
        public PhoneType[] HomeTelephone {
            get {
                return this.homeTelephoneField;
            }
            set {
                this.homeTelephoneField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("WorkTelephone")]
        public PhoneType[] WorkTelephone {
            get {
                return this.workTelephoneField;
            }
            set {
                this.workTelephoneField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("OtherTelephone")]
        public PhoneType[] OtherTelephone {
            get {
                return this.otherTelephoneField;
            }
            set {
                this.otherTelephoneField = value;
            }
        }
    }
}
