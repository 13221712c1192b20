/*
 * Reports the outcome of creating a portal message: success, whether the message was new or a
 * duplicate, its id, and who it was routed to.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Messages;

namespace cyviRix.FrameworkBO.InteliChart.Models
{
    public class IcCreatePortalMessageResult
    {
        public bool Success { get; set; }


        public bool IsNewMessage { get; set; }


        public bool IsDuplicateMessage { get; set; }


        /// <summary>
        /// MessageUid stays Guid.Empty until an id is assigned, and MessageRecipients starts as an
        /// empty list rather than null, so callers can add recipients directly.
        /// </summary>
        public Guid MessageUid { get; set; } = Guid.Empty;


        public IList<RouteByIdentifier> MessageRecipients { get; set; } = new List<RouteByIdentifier>();
    }
}
