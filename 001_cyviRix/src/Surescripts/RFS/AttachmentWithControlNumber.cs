namespace Surescripts.RFS {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://structures.services.pmbc.com")]
    public partial class AttachmentWithControlNumber {
        
        private string attachmentControlNumberField;
        
        private string attachmentSourceField;
        
        private byte[] attachmentDataField;
        
        private string[] cDAField;
        
        private CCRVersion cCRField;
        
        private MIMETypeCode mIMETypeField;
        
        public string AttachmentControlNumber {
            get {
                return this.attachmentControlNumberField;
            }
            set {
                this.attachmentControlNumberField = value;
            }
        }
        
        public string AttachmentSource {
            get {
                return this.attachmentSourceField;
            }
            set {
                this.attachmentSourceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] AttachmentData {
            get {
                return this.attachmentDataField;
            }
            set {
                this.attachmentDataField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("TemplateID", IsNullable=false)]
        public string[] CDA {
            get {
                return this.cDAField;
            }
            set {
                this.cDAField = value;
            }
        }
        
        public CCRVersion CCR {
            get {
                return this.cCRField;
            }
            set {
                this.cCRField = value;
            }
        }
        
        public MIMETypeCode MIMEType {
            get {
                return this.mIMETypeField;
            }
            set {
                this.mIMETypeField = value;
            }
        }
    }
}
