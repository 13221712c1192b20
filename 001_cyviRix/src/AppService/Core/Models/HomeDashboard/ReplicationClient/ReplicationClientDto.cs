/*
 * Describes one replication client: its id, its logon and initial replication completion times,
 * its owner entries, and separate download and upload status objects.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.HomeDashboard.ReplicationClient
{
    public class ReplicationClientDto
    {
        public ReplicationClientDownloadStatusDto DownloadStatus { get; set; }
        public DateTime? InitialReplicationCompletedDate { get; set; }
        public DateTime? LogonAt { get; set; }
        /// <summary>
        /// Typed as IEnumerable, so it may hold a deferred sequence that runs again each time it is
        /// enumerated.
        /// </summary>
        public IEnumerable<ReplicationClientOwnerDataDto> OwnerData { get; set; }
        public string ReplicationClientId { get; set; }
        public ReplicationClientUploadStatusDto UploadStatus { get; set; }
    }
}
