using System.ComponentModel;

namespace cyviRix.FrameworkBO.QuestOrderService
{
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]    
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(OrderSupportServiceResponse))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="java:com.medplus.serviceHub.orders.webservice")]
    public partial class OrderResponse : BaseHubServiceResponse
    {       
        private string messageControlIdField;
        
        private string orderTransactionUidField;
        
        private string[] validationErrorsField;
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string messageControlId {
            get {
                return this.messageControlIdField;
            }
            set {
                this.messageControlIdField = value;
                this.RaisePropertyChanged("messageControlId");
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string orderTransactionUid {
            get {
                return this.orderTransactionUidField;
            }
            set {
                this.orderTransactionUidField = value;
                this.RaisePropertyChanged("orderTransactionUid");
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string[] validationErrors {
            get {
                return this.validationErrorsField;
            }
            set {
                this.validationErrorsField = value;
                this.RaisePropertyChanged("validationErrors");
            }
        }
    }
}
