using Neo.Core;

namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>A message with the users and user groups it is assigned to.</summary>
    public interface IMessage
    {
        IEntityObjectList<MessageUser> MessageUserMessage { get; }
    }
}
