using System;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// Request for the on-demand save of one person, keyed by an existing person id.
    /// </summary>
    public class IcSaveIndividualPersonOnDemandRequest : IcOnDemandRequest
    {
        /// <summary>
        /// This is the Guid that was already captured  inside MFPerson Table.
        /// </summary>
        public Guid PersonId { get; set; }
    }
}
