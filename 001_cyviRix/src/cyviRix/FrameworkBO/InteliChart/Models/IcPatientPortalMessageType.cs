using System;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// The type of a portal message.
    /// </summary>
    public class IcPatientPortalMessageType
    {
        public Guid MessageTypeUid { get; set; }
        public string Name { get; set; }
    }
}
