/*
 * Notification document formats, each tagged with a Description attribute that matches its name;
 * Undefined is the default value, zero.
 */
using System.ComponentModel;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Models
{
    public enum NotificationDocumentationType
    {
        [Description("Undefined")]
        Undefined,

        [Description("Text")]
        Text,

        [Description("Html")]
        Html
    }
}
