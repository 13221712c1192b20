using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.QuestOrderService
{
    [GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [SoapTypeAttribute(Namespace = "java:com.medplus.serviceHub.orders.webservice")]
    [DesignerCategoryAttribute("code")]
    [DebuggerStepThroughAttribute()]
    [System.SerializableAttribute()]
    [SoapInclude(typeof(OrderSupportServiceRequest))]
    public class Order : object, System.ComponentModel.INotifyPropertyChanged
    {

        private byte[] hl7OrderField;

        [SoapElementAttribute(DataType = "base64Binary", IsNullable = true)]
        public byte[] hl7Order
        {
            get
            {
                return this.hl7OrderField;
            }
            set
            {
                this.hl7OrderField = value;
                this.RaisePropertyChanged("hl7Order");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
