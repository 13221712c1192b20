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
    [XmlType(TypeName="MCAI_MT900001UV01.Requires", Namespace="urn:hl7-org:v3")]
    public class MCAI_MT900001UV01Requires : INotifyPropertyChanged {
        
        private CS[] realmCodeField;
        
        private allInfrastructureRoottypeId typeIdField;
        
        private allInfrastructureRoottemplateId[] templateIdField;
        
        private MCAI_MT900001UV01ActOrderRequired actOrderRequiredField;
        
        private bool contextConductionIndField;
        
        private bool contextConductionIndFieldSpecified;
        
        private bool negationIndField;
        
        private bool negationIndFieldSpecified;
        
        private string[] typeCodeField;
        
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
        
        [XmlElement(IsNullable=true, Order=3)]
        public MCAI_MT900001UV01ActOrderRequired actOrderRequired {
            get {
                return this.actOrderRequiredField;
            }
            set {
                this.actOrderRequiredField = value;
                this.RaisePropertyChanged("actOrderRequired");
            }
        }
        
        [XmlAttribute()]
        public bool contextConductionInd {
            get {
                return this.contextConductionIndField;
            }
            set {
                this.contextConductionIndField = value;
                this.RaisePropertyChanged("contextConductionInd");
            }
        }
        
        [XmlIgnore()]
        public bool contextConductionIndSpecified {
            get {
                return this.contextConductionIndFieldSpecified;
            }
            set {
                this.contextConductionIndFieldSpecified = value;
                this.RaisePropertyChanged("contextConductionIndSpecified");
            }
        }
        
        [XmlAttribute()]
        public bool negationInd {
            get {
                return this.negationIndField;
            }
            set {
                this.negationIndField = value;
                this.RaisePropertyChanged("negationInd");
            }
        }
        
        [XmlIgnore()]
        public bool negationIndSpecified {
            get {
                return this.negationIndFieldSpecified;
            }
            set {
                this.negationIndFieldSpecified = value;
                this.RaisePropertyChanged("negationIndSpecified");
            }
        }
        
        [XmlAttribute()]
        public string[] typeCode {
            get {
                return this.typeCodeField;
            }
            set {
                this.typeCodeField = value;
                this.RaisePropertyChanged("typeCode");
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
