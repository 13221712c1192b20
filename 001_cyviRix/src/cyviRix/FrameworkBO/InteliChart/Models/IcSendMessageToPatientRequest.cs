using System;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// Request to send a stored message to a patient.
    /// </summary>
    public class IcSendMessageToPatientRequest
    {
        /// <summary>
        ///  Temp.Message UId for tracking
        /// </summary>
        public Guid MessageId { get; set; }
    }
}
