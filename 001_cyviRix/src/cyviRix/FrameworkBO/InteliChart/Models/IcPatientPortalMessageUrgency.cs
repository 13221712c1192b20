using System;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// The urgency of a portal message.
    /// </summary>
    public class IcPatientPortalMessageUrgency
    {
        public Guid MessageUrgencyUid { get; set; }
        public string Name { get; set; }
    }
}
