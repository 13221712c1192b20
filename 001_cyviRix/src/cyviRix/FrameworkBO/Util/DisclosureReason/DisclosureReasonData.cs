using System;

namespace cyviRix.FrameworkBO.Util.DisclosureReason
{
    /// <summary>
    /// Why a record was disclosed and to whom (the reason list entry and the recipient).
    /// </summary>
    public class DisclosureReasonData
    {
        public string Reason { get; set; }
        public Guid ReasonUid { get; set; }
        public string RecipientName { get; set; }
        public string RecipientDescription { get; set; }
        public Guid RecipientUid { get; set; }
    }
}
