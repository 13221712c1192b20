/*
 * Message states numbered from zero in declaration order, so AddedToSendQueue is the default.
 */
namespace AppService.Core.Models.Messages
{
    public enum MessageStatus
    {
        AddedToSendQueue,
        Approved,
        Complete,
        Completed,
        NotCompleted
    }
}
