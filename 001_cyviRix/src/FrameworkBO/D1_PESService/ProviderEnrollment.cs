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
    [XmlType(Namespace="java:///d1/pes/types")]
    public class ProviderEnrollment : INotifyPropertyChanged {
        
        private string providerIDField;
        
        private string tINField;
        
        private string taxIDNameField;
        
        private string nPIField;
        
        private string nPINameField;
        
        private string addressField;
        
        private string organizationField;
        
        private AttributeListTypeAttribute[] attributeListField;
        
        private string startDateField;
        
        private string endDateField;
        
        private string consentField;

        [XmlElement(Order=0)]
        public string providerID {
            get {
                return this.providerIDField;
            }
            set {
                this.providerIDField = value;
                this.RaisePropertyChanged("providerID");
            }
        }
        
        [XmlElement(Order=1)]
        public string TIN {
            get {
                return this.tINField;
            }
            set {
                this.tINField = value;
                this.RaisePropertyChanged("TIN");
            }
        }
        
        [XmlElement(Order=2)]
        public string taxIDName {
            get {
                return this.taxIDNameField;
            }
            set {
                this.taxIDNameField = value;
                this.RaisePropertyChanged("taxIDName");
            }
        }
        
        [XmlElement(Order=3)]
        public string NPI {
            get {
                return this.nPIField;
            }
            set {
                this.nPIField = value;
                this.RaisePropertyChanged("NPI");
            }
        }
        
        [XmlElement(Order=4)]
        public string NPIName {
            get {
                return this.nPINameField;
            }
            set {
                this.nPINameField = value;
                this.RaisePropertyChanged("NPIName");
            }
        }
        
        [XmlElement(Order=5)]
        public string address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
                this.RaisePropertyChanged("address");
            }
        }
        
        [XmlElement(Order=6)]
        public string organization {
            get {
                return this.organizationField;
            }
            set {
                this.organizationField = value;
                this.RaisePropertyChanged("organization");
            }
        }
        
        [XmlArray(Order=7)]
        [XmlArrayItem("attribute")]
        public AttributeListTypeAttribute[] attributeList {
            get {
                return this.attributeListField;
            }
            set {
                this.attributeListField = value;
                this.RaisePropertyChanged("attributeList");
            }
        }
        
        [XmlElement(Order=8)]
        public string startDate {
            get {
                return this.startDateField;
            }
            set {
                this.startDateField = value;
                this.RaisePropertyChanged("startDate");
            }
        }
        
        [XmlElement(Order=9)]
        public string endDate {
            get {
                return this.endDateField;
            }
            set {
                this.endDateField = value;
                this.RaisePropertyChanged("endDate");
            }
        }
        
        [XmlElement(Order=10)]
        public string consent {
            get {
                return this.consentField;
            }
            set {
                this.consentField = value;
                this.RaisePropertyChanged("consent");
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
