/*
 * Reports download progress: status text, a pending flag, start and last completion times, failure
 * strings, the table and object in progress, nullable message and patient counts that stay null
 * when unset, and an int total; its members match ReplicationClientUploadStatusDto one for one.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.HomeDashboard.ReplicationClient
{
    public class ReplicationClientDownloadStatusDto
    {
        public string Failures { get; set; }
        public DateTime? LastCompletedDate { get; set; }
        public string LastCompletedFailures { get; set; }
        public string LastCopiedObjectInProgress { get; set; }
        public int? Messages { get; set; }
        public int? Patients { get; set; }
        public bool Pending { get; set; }
        public DateTime? StartAt { get; set; }
        public string Status { get; set; }
        public string TableInProgress { get; set; }
        public int Total { get; set; }
    }
}
