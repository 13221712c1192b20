/*
 * Note attached to a procedure. It has the same fields as EKOSSuperbillClaimNote, but links
 * through RemoteProcedureID and does not derive from EKOSObject.
 */
using System;

namespace cyviRix.FrameworkBO.WebServices.RestClients.EKOS.Objects.DTOs
{
    public class ProcedureNote
    {
        public string MessageID { get; set; }
        public string Text { get; set; }
        public bool IsCritical { get; set; }
        public bool IsSystemGenerated { get; set; }
        /// <summary>
        /// Ties the note to its procedure, while RemoteProcedureNoteID identifies the note itself.
        /// </summary>
        public string RemoteProcedureID { get; set; }
        public string RemoteProcedureNoteID { get; set; }
        public DateTime? RemoteCreatedOn { get; set; }
        public DateTime? RemoteUpdatedOn { get; set; }
        public string RemoteRevisionNumber { get; set; }
        public string RemoteUserID { get; set; }
    }
}
