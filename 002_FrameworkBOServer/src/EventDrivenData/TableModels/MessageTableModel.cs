/*
 * Row shape for the Message table monitor, whose instances arrive in update events. Its properties
 * map by name to Message columns: Guid identifiers for creator, reader, type, subtype, urgency,
 * status and person, DateTime dates, and a StrikeOut flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.EventDrivenData.TableModels
{
    public class MessageTableModel 
    {
        public Guid MessageUid { get; set; }
        public Guid CreatedByUid { get; set; }
        public Guid LastReadByUid { get; set; }
        public Guid MessageTypeUid { get; set; }
        public Guid MessageSubTypeUid { get; set; }
        public Guid MessageUrgencyUid { get; set; }
        public Guid MessageStatusUid { get; set; }
        public DateTime CreatedDate { get; set; }
        public Guid PersonUid { get; set; }
        public DateTime DateToBeCompleted { get; set; }
        public DateTime DateCompleted { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public bool StrikeOut { get; set; }
    }
}
