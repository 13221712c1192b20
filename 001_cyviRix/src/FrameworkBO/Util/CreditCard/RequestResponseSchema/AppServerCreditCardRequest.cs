using System;

namespace FrameworkBO.Util.CreditCard.RequestResponseSchema
{
    /// <summary>
    /// One card back-office request as the client sends it: the action's client request (every
    /// action's argument object ready to fill), its serialized message, and the server's answer.
    /// </summary>
    public class AppServerCreditCardRequest : IDisposable
    {
        public AppServerCreditCardRequest(string actionName)
        {
            ClientRequest = new ClientRequestType { ActionName = actionName, InputArguments = new InputArgumentsType() };
            foreach (var property in typeof(InputArgumentsType).GetProperties())
                property.SetValue(ClientRequest.InputArguments, Activator.CreateInstance(property.PropertyType));
        }

        public ClientRequestType ClientRequest { get; private set; }
        public string RequestMessage { get { return CreditCardBase.Serialize(ClientRequest); } }
        public string ResponseMessage { get; set; }
        public ServerResponseType ServerResponse { get { return ProcessClientRequest.Deserialize<ServerResponseType>(ResponseMessage); } }
        public bool IsSuccess { get { var response = ServerResponse; return response != null && response.Error == null; } }

        public void Dispose() { }
    }
}
