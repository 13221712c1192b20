using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace FrameworkBO.D1_PESService
{
    [GeneratedCode("System.Xml", "4.0.30319.34234")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(TypeName = "MCCI_MT200100.Batch", Namespace = "urn:hl7-org:v3")]
    public class MCCI_MT200100Batch : INotifyPropertyChanged
    {
        private CS[] realmCodeField;

        private allInfrastructureRoottypeId typeIdField;

        private allInfrastructureRoottemplateId[] templateIdField;

        private II idField;

        private TS creationTimeField;

        private ST securityTextField;

        private CS responseModeCodeField;

        private CS versionCodeField;

        private II interactionIdField;

        private II referenceControlIdField;

        private SC nameField;

        private ST[] batchCommentField;

        private INT transmissionQuantityField;

        private INT[] batchTotalNumberField;

        private MCCI_MT200100Receiver receiverField;

        private MCCI_MT200100RespondTo[] respondToField;

        private MCCI_MT200100Sender senderField;

        private MCCI_MT200100AttentionLine[] attentionLineField;

        private RCMR_IN000002UV01[] rCMR_IN000002UV01Field;

        private string[] nullFlavorField;

        [XmlElement("realmCode", IsNullable = true, Order = 0)]
        public CS[] realmCode
        {
            get
            {
                return this.realmCodeField;
            }
            set
            {
                this.realmCodeField = value;
                this.RaisePropertyChanged("realmCode");
            }
        }

        [XmlElement(Order = 1)]
        public allInfrastructureRoottypeId typeId
        {
            get
            {
                return this.typeIdField;
            }
            set
            {
                this.typeIdField = value;
                this.RaisePropertyChanged("typeId");
            }
        }

        [XmlElement("templateId", IsNullable = true, Order = 2)]
        public allInfrastructureRoottemplateId[] templateId
        {
            get
            {
                return this.templateIdField;
            }
            set
            {
                this.templateIdField = value;
                this.RaisePropertyChanged("templateId");
            }
        }

        [XmlElement(Order = 3)]
        public II id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
                this.RaisePropertyChanged("id");
            }
        }

        [XmlElement(Order = 4)]
        public TS creationTime
        {
            get
            {
                return this.creationTimeField;
            }
            set
            {
                this.creationTimeField = value;
                this.RaisePropertyChanged("creationTime");
            }
        }

        [XmlElement(Order = 5)]
        public ST securityText
        {
            get
            {
                return this.securityTextField;
            }
            set
            {
                this.securityTextField = value;
                this.RaisePropertyChanged("securityText");
            }
        }

        [XmlElement(Order = 6)]
        public CS responseModeCode
        {
            get
            {
                return this.responseModeCodeField;
            }
            set
            {
                this.responseModeCodeField = value;
                this.RaisePropertyChanged("responseModeCode");
            }
        }

        [XmlElement(Order = 7)]
        public CS versionCode
        {
            get
            {
                return this.versionCodeField;
            }
            set
            {
                this.versionCodeField = value;
                this.RaisePropertyChanged("versionCode");
            }
        }

        [XmlElement(Order = 8)]
        public II interactionId
        {
            get
            {
                return this.interactionIdField;
            }
            set
            {
                this.interactionIdField = value;
                this.RaisePropertyChanged("interactionId");
            }
        }

        [XmlElement(Order = 9)]
        public II referenceControlId
        {
            get
            {
                return this.referenceControlIdField;
            }
            set
            {
                this.referenceControlIdField = value;
                this.RaisePropertyChanged("referenceControlId");
            }
        }

        [XmlElement(Order = 10)]
        public SC name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
                this.RaisePropertyChanged("name");
            }
        }

        [XmlElement("batchComment", IsNullable = true, Order = 11)]
        public ST[] batchComment
        {
            get
            {
                return this.batchCommentField;
            }
            set
            {
                this.batchCommentField = value;
                this.RaisePropertyChanged("batchComment");
            }
        }

        [XmlElement(Order = 12)]
        public INT transmissionQuantity
        {
            get
            {
                return this.transmissionQuantityField;
            }
            set
            {
                this.transmissionQuantityField = value;
                this.RaisePropertyChanged("transmissionQuantity");
            }
        }

        [XmlElement("batchTotalNumber", IsNullable = true, Order = 13)]
        public INT[] batchTotalNumber
        {
            get
            {
                return this.batchTotalNumberField;
            }
            set
            {
                this.batchTotalNumberField = value;
                this.RaisePropertyChanged("batchTotalNumber");
            }
        }

        [XmlElement(Order = 14)]
        public MCCI_MT200100Receiver receiver
        {
            get
            {
                return this.receiverField;
            }
            set
            {
                this.receiverField = value;
                this.RaisePropertyChanged("receiver");
            }
        }

        [XmlElement("respondTo", IsNullable = true, Order = 15)]
        public MCCI_MT200100RespondTo[] respondTo
        {
            get
            {
                return this.respondToField;
            }
            set
            {
                this.respondToField = value;
                this.RaisePropertyChanged("respondTo");
            }
        }

        [XmlElement(Order = 16)]
        public MCCI_MT200100Sender sender
        {
            get
            {
                return this.senderField;
            }
            set
            {
                this.senderField = value;
                this.RaisePropertyChanged("sender");
            }
        }

        [XmlElement("attentionLine", IsNullable = true, Order = 17)]
        public MCCI_MT200100AttentionLine[] attentionLine
        {
            get
            {
                return this.attentionLineField;
            }
            set
            {
                this.attentionLineField = value;
                this.RaisePropertyChanged("attentionLine");
            }
        }

        [XmlElement("RCMR_IN000002UV01", Order = 18)]
        public RCMR_IN000002UV01[] RCMR_IN000002UV01
        {
            get
            {
                return this.rCMR_IN000002UV01Field;
            }
            set
            {
                this.rCMR_IN000002UV01Field = value;
                this.RaisePropertyChanged("RCMR_IN000002UV01");
            }
        }

        [XmlAttribute]
        public string[] nullFlavor
        {
            get
            {
                return this.nullFlavorField;
            }
            set
            {
                this.nullFlavorField = value;
                this.RaisePropertyChanged("nullFlavor");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
