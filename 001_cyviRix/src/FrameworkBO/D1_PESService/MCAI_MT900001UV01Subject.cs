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
    [XmlType(TypeName="MCAI_MT900001UV01.Subject", Namespace="urn:hl7-org:v3")]
    public class MCAI_MT900001UV01Subject : INotifyPropertyChanged {
        
        private CS[] realmCodeField;
        
        private allInfrastructureRoottypeId typeIdField;
        
        private allInfrastructureRoottemplateId[] templateIdField;
        
        private MCAI_MT900001UV01Role roleField;
        
        private participationTargetSubject typeCodeField;
        
        private bool typeCodeFieldSpecified;
        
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
        public MCAI_MT900001UV01Role role {
            get {
                return this.roleField;
            }
            set {
                this.roleField = value;
                this.RaisePropertyChanged("role");
            }
        }
        
        [XmlAttribute()]
        public participationTargetSubject typeCode {
            get {
                return this.typeCodeField;
            }
            set {
                this.typeCodeField = value;
                this.RaisePropertyChanged("typeCode");
            }
        }
        
        [XmlIgnore()]
        public bool typeCodeSpecified {
            get {
                return this.typeCodeFieldSpecified;
            }
            set {
                this.typeCodeFieldSpecified = value;
                this.RaisePropertyChanged("typeCodeSpecified");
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
