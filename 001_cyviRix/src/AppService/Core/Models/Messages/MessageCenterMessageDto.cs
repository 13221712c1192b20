/*
 * Dates for one message center entry, keyed by Pk; only DateCompleted is nullable, so the other
 * dates always hold a value.
 */
using System;

namespace AppService.Core.Models.Messages
{
    public class MessageCenterMessageDto
    {
        public DateTime ApproveDate { get; set; }
        public DateTime? DateCompleted { get; set; }
        public DateTime DateToBeCompleted { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public Guid Pk { get; set; }
    }
}
