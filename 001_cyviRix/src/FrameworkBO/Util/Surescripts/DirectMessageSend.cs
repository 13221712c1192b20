namespace FrameworkBO.Util.Surescripts {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class DirectMessageSend {
        
        private DirectMessageSendDirectMessageData directMessageDataField;
        
        private DirectMessageSendTransmissionConfiguration transmissionConfigurationField;

        private byte majorVersionField;

        private byte minorVersionField;

        public DirectMessageSendDirectMessageData DirectMessageData
        {
            get
            {
                return this.directMessageDataField;
            }
            set
            {
                this.directMessageDataField = value;
            }
        }

        public DirectMessageSendTransmissionConfiguration TransmissionConfiguration
        {
            get
            {
                return this.transmissionConfigurationField;
            }
            set
            {
                this.transmissionConfigurationField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte MajorVersion
        {
            get
            {
                return this.majorVersionField;
            }
            set
            {
                this.majorVersionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte MinorVersion
        {
            get
            {
                return this.minorVersionField;
            }
            set
            {
                this.minorVersionField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DirectMessageSendDirectMessageData {
        
        private string creationDateField;
        
        private string fromSubdomainField;

        private string fromLocalPartField;

        private string messageIDField;

        private string messageField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CreationDate
        {
            get
            {
                return this.creationDateField;
            }
            set
            {
                this.creationDateField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FromSubdomain
        {
            get
            {
                return this.fromSubdomainField;
            }
            set
            {
                this.fromSubdomainField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FromLocalPart
        {
            get
            {
                return this.fromLocalPartField;
            }
            set
            {
                this.fromLocalPartField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MessageID
        {
            get
            {
                return this.messageIDField;
            }
            set
            {
                this.messageIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Message
        {
            get
            {
                return this.messageField;
            }
            set
            {
                this.messageField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.18020")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DirectMessageSendTransmissionConfiguration {
        
        private string transmissionConfigurationUidField;
        
        private string norsaviaClientIDField;
        
        private string norsaviaMachineIDField;
        
        private string norsaviaInboundConnectionIDField;
        
        private string norsaviaOutboundConnectionIDField;

        private string norsaviaUsernameField;

        private string norsaviaPasswordField;

        private string outboundMailboxURLField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TransmissionConfigurationUid {
            get {
                return this.transmissionConfigurationUidField;
            }
            set {
                this.transmissionConfigurationUidField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NorsaviaClientID {
            get {
                return this.norsaviaClientIDField;
            }
            set {
                this.norsaviaClientIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NorsaviaMachineID {
            get {
                return this.norsaviaMachineIDField;
            }
            set {
                this.norsaviaMachineIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NorsaviaInboundConnectionID {
            get {
                return this.norsaviaInboundConnectionIDField;
            }
            set {
                this.norsaviaInboundConnectionIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NorsaviaOutboundConnectionID {
            get {
                return this.norsaviaOutboundConnectionIDField;
            }
            set {
                this.norsaviaOutboundConnectionIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NorsaviaUsername {
            get {
                return this.norsaviaUsernameField;
            }
            set {
                this.norsaviaUsernameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NorsaviaPassword {
            get {
                return this.norsaviaPasswordField;
            }
            set {
                this.norsaviaPasswordField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string OutboundMailboxURL {
            get {
                return this.outboundMailboxURLField;
            }
            set {
                this.outboundMailboxURLField = value;
            }
        }
    }
}
