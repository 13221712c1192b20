using System;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// The outcome of one attempt to send a portal message.
    /// </summary>
    public class IcPatientPortalMessageDetailResultData
    {
        public Guid IcMessageLogUid { get; set; }
        public string ErrorMessage { get; set; }
        public string ErrorDetails { get; set; }
    }
}
