using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.QuestOrderService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="java:com.medplus.serviceHub.orders.webservice")]
    public partial class OrderSupportServiceRequest : Order {
        
        private string[] orderSupportRequestsField;
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string[] orderSupportRequests {
            get {
                return this.orderSupportRequestsField;
            }
            set {
                this.orderSupportRequestsField = value;
                this.RaisePropertyChanged("orderSupportRequests");
            }
        }
    }
}
