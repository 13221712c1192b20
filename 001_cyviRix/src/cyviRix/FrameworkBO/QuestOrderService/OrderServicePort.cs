using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Xml.Schema;
using System.Xml.Serialization;
using cyviRix.FrameworkBO.QuestOrderService;

namespace cyviRix.FrameworkBO.QuestOrderService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://medplus.com/orders", ConfigurationName="QuestOrderService.OrderServicePort")]
    public interface OrderServicePort {
        /// <summary>
        /// Orders a medical service from a nationally recognized healthcare testing company. Such
        /// as Lab services or Radiological services.
        /// </summary>
        /// <param name="order">
        /// Defines all information needed for an order to proceed through the QuestCare System. The
        /// order structure must contain patient information and test list to be sent out.
        /// </param>
        /// <returns>
        /// This application response. Since all services are required in ONE integration the user ID contained in the
        /// order object will be checked if they have access to run this service. An example would be if you call this
        /// service as a admin user but do not give an admin user id in the clinician object an error would be created.
        /// You can only do what the user can do in the QuestCare UI.
        /// </returns>
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OrderSupportDocument))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseProperty))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseHubServiceResponse))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        OrderResponse submitOrder(Order order);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        System.Threading.Tasks.Task<OrderResponse> submitOrderAsync(Order order);
        
        /// <summary>
        /// Validates an order. IMPORTANT: Still requires test QuestCare account ID if available from QuestCare Hub to
        /// be sent if validation is done before a test QuestCare account has been sent to the Hub. The test account
        /// will then be confirmed it equals a configured value set upon customer account setup on the Hub.
        /// </summary>
        /// <param name="order">
        /// This element is used to define all information needed for an order to proceed through the QuestCare System.
        /// The following structure must contain patient information and test list/panel list to be sent out.
        /// </param>
        /// <returns>
        /// This application response. Since all services are required in ONE integration the user ID contained in the
        /// order object will be checked if they have access to run this service. An example would be if you call this
        /// service as a admin user but do not give an admin user id in the clinician object an error would be created.
        /// You can only do what the user can do in the QuestCare UI.
        /// </returns>
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OrderSupportDocument))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseProperty))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseHubServiceResponse))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        OrderResponse validateOrder(Order order);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        System.Threading.Tasks.Task<OrderResponse> validateOrderAsync(Order order);
        
        /// <summary>
        /// Gets order supporting documents (requisitions, crossover forms, etc.) based on supplied order information.
        /// </summary>
        /// <param name="request">
        /// Request with order information on which to base documents.
        /// </param>
        /// <returns>
        /// The supporting documents based on the supplied order information.
        /// </returns>
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true, Use=System.ServiceModel.OperationFormatUse.Encoded)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(OrderSupportDocument))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ResponseProperty))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseHubServiceResponse))]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        OrderSupportServiceResponse getOrderDocuments(OrderSupportServiceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        System.Threading.Tasks.Task<OrderSupportServiceResponse> getOrderDocumentsAsync(OrderSupportServiceRequest request);
    }
}
