/*
 * Data holder for an attachment type: its id, name, external id, last modified date and deleted
 * flag.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class ListAttachmentType_OutOfDate_DTO
    {
        public Guid AttachmentTypeUid { get; set; }
        public String Name { get; set; }
        public String ExternalID { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public Boolean IsDeleted { get; set; }
    }
}
