using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// How a portal message travels: its direction, the patient, the portal's ids for it and its parent, and the results of the send attempts.
    /// </summary>
    public class IcPatientPortalMessageDetail
    {
        public enum MessageDirectionType
        {
            Incoming,
            Outbound
        }

        public MessageDirectionType Direction { get; set; }
        public Guid PersonUid { get; set; }
        /// <summary>The portal's id of this message.</summary>
        public string EncryptedValue { get; set; }
        /// <summary>The portal's id of the message this one answers.</summary>
        public string ParentEncryptedValue { get; set; }
        public string ReplyMessageId { get; set; }
        public bool HasBeenSent { get; set; }
        public bool TryAgainLater { get; set; }
        public List<IcPatientPortalMessageDetailResultData> Results { get; set; } = new List<IcPatientPortalMessageDetailResultData>();
    }
}
