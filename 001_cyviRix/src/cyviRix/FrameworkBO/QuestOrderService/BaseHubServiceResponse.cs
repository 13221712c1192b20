using System.ComponentModel;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.QuestOrderService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(OrderResponse))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(OrderSupportServiceResponse))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="java:com.medplus.serviceHub.framework.webservices")]
    public partial class BaseHubServiceResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string responseCodeField;
        
        private string responseMsgField;
        
        private ResponseProperty[] responsePropertiesField;
        
        private string statusField;
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string responseCode {
            get {
                return this.responseCodeField;
            }
            set {
                this.responseCodeField = value;
                this.RaisePropertyChanged("responseCode");
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string responseMsg {
            get {
                return this.responseMsgField;
            }
            set {
                this.responseMsgField = value;
                this.RaisePropertyChanged("responseMsg");
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public ResponseProperty[] responseProperties {
            get {
                return this.responsePropertiesField;
            }
            set {
                this.responsePropertiesField = value;
                this.RaisePropertyChanged("responseProperties");
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
                this.RaisePropertyChanged("status");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
