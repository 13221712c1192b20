/*
 * Lists document formats, each tagged with a Description text. Undefined is pinned to 0, the
 * default value of the enum, so an unset field reads as Undefined.
 */
using System.ComponentModel;

namespace FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Models
{
    public enum NotificationDocumentationType
    {
        [Description("Undefined")]
        Undefined = 0,

        [Description("Text")]
        Text,

        [Description("Html")]
        Html
    }
}
