using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.QuestOrderService
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class OrderServicePortClient : System.ServiceModel.ClientBase<OrderServicePort>, OrderServicePort {
        
        public OrderServicePortClient() {
        }
        
        public OrderServicePortClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public OrderServicePortClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public OrderServicePortClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public OrderServicePortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public OrderResponse submitOrder(Order order) {
            return base.Channel.submitOrder(order);
        }

        public Task<OrderResponse> submitOrderAsync(Order order) {
            return base.Channel.submitOrderAsync(order);
        }

        public OrderResponse validateOrder(Order order) {
            return base.Channel.validateOrder(order);
        }

        public Task<OrderResponse> validateOrderAsync(Order order) {
            return base.Channel.validateOrderAsync(order);
        }

        public OrderSupportServiceResponse getOrderDocuments(OrderSupportServiceRequest request) {
            return base.Channel.getOrderDocuments(request);
        }

        public Task<OrderSupportServiceResponse> getOrderDocumentsAsync(OrderSupportServiceRequest request) {
            return base.Channel.getOrderDocumentsAsync(request);
        }
    }
}
