/*
 * ResultDetails is created in the constructor, so Summary and Details can be written without a
 * null check. IsSuccess stays false and TransmissionOutboundUid stays Guid.Empty until set.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Notifications.Models
{
    /// <summary>
    /// Outcome of queuing one outbound message (not of its delivery).
    /// </summary>
    [Serializable]
    public class NotificationSendResult
    {
        public NotificationSendResult()
        {
            ResultDetails = new ResultDetailData();
        }

        public bool IsSuccess { get; set; }

        public Guid TransmissionOutboundUid { get; set; }

        public ResultDetailData ResultDetails { get; set; }

        /// <summary>
        /// Also marked Serializable, which serializing the outer result requires.
        /// </summary>
        [Serializable]
        public class ResultDetailData
        {
            public string Summary { get; set; }

            public string Details { get; set; }
        }
    }
}
