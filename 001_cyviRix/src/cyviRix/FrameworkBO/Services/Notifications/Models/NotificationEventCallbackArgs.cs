using System;
using cyviRix.Framework.Types;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    /// <summary>
    /// Keys handed back to a callback handler: what the sender put in Uid1/Uid2, and the recipient entity.
    /// </summary>
    [Serializable]
    public class NotificationEventCallbackArgs
    {
        public NotificationEventCallbackArgs()
        {
            PrmEntityIdentifier = new PrmEntityIdentifier();
        }

        public Guid Uid1 { get; set; }

        public Guid Uid2 { get; set; }

        public PrmEntityIdentifier PrmEntityIdentifier { get; set; }
    }
}
