/*
 * Carries the outcome of creating a portal update message: a success flag, the message uid (empty
 * until set), whether the message is new, and its recipients.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using System;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.InteliChart.Messages {
    public class IcCreatePortalUpdateMessageResult {
        public bool Success { get; set; }
        public Guid MessageUid { get; set; } = Guid.Empty;

        public bool IsNewMessage { get; set; }

        public IcMessageRecipients MessageRecipients { get; set; } = new IcMessageRecipients();
    }

}
