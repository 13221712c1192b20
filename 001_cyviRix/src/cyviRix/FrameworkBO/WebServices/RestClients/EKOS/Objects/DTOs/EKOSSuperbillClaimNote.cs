/*
 * Holds one claim note: its text, critical and system-generated flags, and its remote id,
 * revision, user and timestamps, added on top of EKOSObject. Nullable timestamps let a missing
 * value stay null instead of DateTime.MinValue.
 */
using System;

namespace cyviRix.FrameworkBO.WebServices.RestClients.EKOS.Objects.DTOs
{
    public class EKOSSuperbillClaimNote : EKOSObject
    {
        public string MessageID { get; set; }
        public string Text { get; set; }
        public bool IsCritical { get; set; }
        public bool IsSystemGenerated { get; set; }
        public string RemoteClaimNoteID { get; set; }
        public DateTime? RemoteCreatedOn { get; set; }
        public DateTime? RemoteUpdatedOn { get; set; }
        public string RemoteRevisionNumber { get; set; }
        public string RemoteUserID { get; set; }
    }
}
