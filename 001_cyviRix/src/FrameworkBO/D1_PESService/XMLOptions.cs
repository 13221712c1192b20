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
    [XmlType(Namespace = "java:///d1/pes/types")]
    public class XMLOptions : INotifyPropertyChanged
    {
        private bool saveRequestMsgField;

        private bool saveResponseMsgField;

        private bool saveRequestField;

        private bool saveResponseField;

        private bool validateRequestMsgField;

        private bool validateRequestField;

        private bool cypressTestField;

        private bool saveRuleEvalTimeField;

        public XMLOptions()
        {
            this.saveRequestMsgField = true;
            this.saveResponseMsgField = true;
            this.saveRequestField = true;
            this.saveResponseField = true;
            this.validateRequestMsgField = false;
            this.validateRequestField = false;
            this.cypressTestField = false;
            this.saveRuleEvalTimeField = false;
        }

        [XmlElement(Order = 0)]
        [DefaultValue(true)]
        public bool saveRequestMsg
        {
            get
            {
                return this.saveRequestMsgField;
            }
            set
            {
                this.saveRequestMsgField = value;
                this.RaisePropertyChanged("saveRequestMsg");
            }
        }

        [XmlElement(Order = 1)]
        [DefaultValue(true)]
        public bool saveResponseMsg
        {
            get
            {
                return this.saveResponseMsgField;
            }
            set
            {
                this.saveResponseMsgField = value;
                this.RaisePropertyChanged("saveResponseMsg");
            }
        }

        [XmlElement(Order = 2)]
        [DefaultValue(true)]
        public bool saveRequest
        {
            get
            {
                return this.saveRequestField;
            }
            set
            {
                this.saveRequestField = value;
                this.RaisePropertyChanged("saveRequest");
            }
        }

        [XmlElement(Order = 3)]
        [DefaultValue(true)]
        public bool saveResponse
        {
            get
            {
                return this.saveResponseField;
            }
            set
            {
                this.saveResponseField = value;
                this.RaisePropertyChanged("saveResponse");
            }
        }

        [XmlElement(Order = 4)]
        [DefaultValue(false)]
        public bool validateRequestMsg
        {
            get
            {
                return this.validateRequestMsgField;
            }
            set
            {
                this.validateRequestMsgField = value;
                this.RaisePropertyChanged("validateRequestMsg");
            }
        }

        [XmlElement(Order = 5)]
        [DefaultValue(false)]
        public bool validateRequest
        {
            get
            {
                return this.validateRequestField;
            }
            set
            {
                this.validateRequestField = value;
                this.RaisePropertyChanged("validateRequest");
            }
        }

        [XmlElement(Order = 6)]
        [DefaultValue(false)]
        public bool cypressTest
        {
            get
            {
                return this.cypressTestField;
            }
            set
            {
                this.cypressTestField = value;
                this.RaisePropertyChanged("cypressTest");
            }
        }

        [XmlElement(Order = 7)]
        [DefaultValue(false)]
        public bool saveRuleEvalTime
        {
            get
            {
                return this.saveRuleEvalTimeField;
            }
            set
            {
                this.saveRuleEvalTimeField = value;
                this.RaisePropertyChanged("saveRuleEvalTime");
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
