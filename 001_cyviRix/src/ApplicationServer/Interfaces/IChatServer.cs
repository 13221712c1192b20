using System.Collections.Generic;
using System.ServiceModel;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// The instant-messaging server: members enter, leave, list, message and update their status; the Peer calls are
    /// those a chat server makes on the other chat servers of its database.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IMessageReceiver))]
    public interface IChatServer
    {
        [OperationContract]
        void EnterChatRoom(IPerson user, string dbConnString);

        [OperationContract]
        void LeaveChatRoom(IPerson user);

        [OperationContract]
        List<IPerson> GetUserList(IPerson caller);

        [OperationContract]
        void SendMessage(IPerson sendToUser, IPerson sendFromUser, string message);

        [OperationContract]
        void UpdateStatus(IPerson user);

        [OperationContract]
        List<IPerson> PeerGetUserList(string dbFilter);

        [OperationContract]
        void PeerSendMessage(IPerson sendToUser, IPerson sendFromUser, string message);

        [OperationContract]
        void PeerUpdateStatus(IPerson user, UserChangeType op, string dbFilter);
    }
}
