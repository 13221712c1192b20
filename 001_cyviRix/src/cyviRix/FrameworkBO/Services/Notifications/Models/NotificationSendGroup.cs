using System.ComponentModel;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    /// <summary>
    /// Undefined is 0, the default value of the enum; keep existing values fixed if you add
    /// members.
    /// </summary>
    public enum NotificationSendGroup
    {
        [Description("Undefined")] Undefined = 0,
        [Description("Patient Marketing")] PatientMarketing,
        [Description("Patient Statement")] PatientStatements,
        [Description("Patient Portal Message")] PatientPortalMessage,
        [Description("Patient Message")] PatientMessage
    }
}
