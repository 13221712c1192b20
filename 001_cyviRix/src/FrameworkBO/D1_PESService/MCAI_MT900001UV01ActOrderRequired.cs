using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace FrameworkBO.D1_PESService {
    
    
    [GeneratedCode("System.Xml", "4.0.30319.34234")]
    [Serializable()]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType(TypeName="MCAI_MT900001UV01.ActOrderRequired", Namespace="urn:hl7-org:v3")]
    public class MCAI_MT900001UV01ActOrderRequired : INotifyPropertyChanged {
        
        private CS[] realmCodeField;
        
        private allInfrastructureRoottypeId typeIdField;
        
        private allInfrastructureRoottemplateId[] templateIdField;
        
        private CE codeField;
        
        private SXCM_TS[] effectiveTimeField;
        
        private MCAI_MT900001UV01Subject[] subjectField;
        
        private string[] classCodeField;
        
        private string[] moodCodeField;
        
        private string[] nullFlavorField;

        [XmlElement("realmCode", IsNullable=true, Order=0)]
        public CS[] realmCode {
            get {
                return this.realmCodeField;
            }
            set {
                this.realmCodeField = value;
                this.RaisePropertyChanged("realmCode");
            }
        }
        
        [XmlElement(Order=1)]
        public allInfrastructureRoottypeId typeId {
            get {
                return this.typeIdField;
            }
            set {
                this.typeIdField = value;
                this.RaisePropertyChanged("typeId");
            }
        }
        
        [XmlElement("templateId", IsNullable=true, Order=2)]
        public allInfrastructureRoottemplateId[] templateId {
            get {
                return this.templateIdField;
            }
            set {
                this.templateIdField = value;
                this.RaisePropertyChanged("templateId");
            }
        }
        
        [XmlElement(Order=3)]
        public CE code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
                this.RaisePropertyChanged("code");
            }
        }
        
        [XmlElement("effectiveTime", IsNullable=true, Order=4)]
        public SXCM_TS[] effectiveTime {
            get {
                return this.effectiveTimeField;
            }
            set {
                this.effectiveTimeField = value;
                this.RaisePropertyChanged("effectiveTime");
            }
        }
        
        [XmlElement("subject", IsNullable=true, Order=5)]
        public MCAI_MT900001UV01Subject[] subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
                this.RaisePropertyChanged("subject");
            }
        }
        
        [XmlAttribute()]
        public string[] classCode {
            get {
                return this.classCodeField;
            }
            set {
                this.classCodeField = value;
                this.RaisePropertyChanged("classCode");
            }
        }
        
        [XmlAttribute()]
        public string[] moodCode {
            get {
                return this.moodCodeField;
            }
            set {
                this.moodCodeField = value;
                this.RaisePropertyChanged("moodCode");
            }
        }
        
        [XmlAttribute()]
        public string[] nullFlavor {
            get {
                return this.nullFlavorField;
            }
            set {
                this.nullFlavorField = value;
                this.RaisePropertyChanged("nullFlavor");
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
