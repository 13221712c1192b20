using System;
using System.Collections.Generic;

namespace AppService.Core.Models.HomeDashboard.ReplicationClient
{
    public class ReplicationClientUploadStatusDto
    {
        public object Failures { get; set; }
        public DateTime? LastCompletedDate { get; set; }
        public object LastCompletedFailures { get; set; }
        public object LastCopiedObjectInProgress { get; set; }
        public List<string> Messages { get; set; }
        public object Patients { get; set; }
        public bool Pending { get; set; }
        public DateTime? StartAt { get; set; }
        public string Status { get; set; }
        public object TableInProgress { get; set; }
        public object Total { get; set; }
    }
}
