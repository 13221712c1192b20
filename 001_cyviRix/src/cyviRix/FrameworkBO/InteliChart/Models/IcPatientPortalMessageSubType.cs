using System;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// The sub-type of a portal message.
    /// </summary>
    public class IcPatientPortalMessageSubType
    {
        public Guid MessageSubTypeUid { get; set; }
        public string Name { get; set; }
    }
}
