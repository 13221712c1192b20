using System.ServiceModel;

namespace ApplicationServer.Interfaces
{
    /// <summary>The chat server's callback to a member: messages and member-list changes.</summary>
    [ServiceContract]
    public interface IMessageReceiver
    {
        [OperationContract(IsOneWay = true)]
        void ReceiveMessage(IPerson sendToUser, IPerson sendFromUser, string message);

        [OperationContract(IsOneWay = true)]
        void UserListChanged(IPerson user, UserChangeType op);
    }
}
