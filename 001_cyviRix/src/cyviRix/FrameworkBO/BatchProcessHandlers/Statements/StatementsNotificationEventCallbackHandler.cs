using cyviRix.FrameworkBO.Services.Notifications;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.Statements
{
    /// <summary>
    /// Callback handler for the events of a statement-ready notification; the callback arguments carry the statement batch detail (Uid1) and the account responsible party (Uid2).
    /// The base handlers log each event.
    /// </summary>
    public class StatementsNotificationEventCallbackHandler : NotificationEventCallbackHandlerBase
    {
        public static string GetAqnString() { return "cyviRix.FrameworkBO.BatchProcessHandlers.Statements.StatementsNotificationEventCallbackHandler, FrameworkBO"; }

        public override string GetAqn() { return GetAqnString(); }
    }
}
