/*
 * Carries the fields of one audit record; a new instance starts with empty Changes and the local
 * machine name as its workstation.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Auditing
{
    public class AuditEntryDto
    {
        private string workstation;

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }

        public string AuditType { get; set; }

        public string Workstation
        {
            get
            {
                // Reads are capped at 50 characters while the stored value stays whole: a
                // 60-character name comes back as its first 50, and null stays null.
                if (workstation == null || workstation.Length <= 50) return workstation;
                return workstation.Substring(0, 50);
            }
            set { workstation = value; }
        }

        public Guid PatientUid { get; set; }

        public string Changes { get; set; }

        public Guid UserUid { get; set; }

        public string TableName { get; set; }

        public Guid RowUid { get; set; }

        public AuditEntryDto()
        {
            Changes = string.Empty;
            Workstation = Environment.MachineName;
        }
    }
}
