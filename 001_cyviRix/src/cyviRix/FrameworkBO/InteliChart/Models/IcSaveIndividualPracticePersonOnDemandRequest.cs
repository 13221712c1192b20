using System;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// Request for the on-demand save of a practice person, which needs both the person and the
    /// user id.
    /// </summary>
    public class IcSaveIndividualPracticePersonOnDemandRequest:IcOnDemandRequest
    {
        /// <summary>
        /// This is the Guid that was already captured  inside MFPerson Table.
        /// </summary>
        public Guid PersonId { get; set; }


        /// <summary>
        /// This is the Guid that was already captured  inside MFUser table.
        /// </summary>
        public Guid UserId { get; set; }
    }
}
