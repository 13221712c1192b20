/*
 * Holds one audit record. The constructor sets Changes to an empty string and Workstation to the
 * machine name, and reads of Workstation return at most 50 characters.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Auditing.Models
{
    public class AuditEntryDto
    {
        private string workstation;

        public string Message { get; set; }

        public string AuditType { get; set; }

        public string Workstation
        {
            get
            {
                // Only reads are cut, and the stored value keeps its full length, so a
                // 60-character name is kept but read back as its first 50.
                if (workstation.Length > 50)
                {
                    return workstation.Substring(0, 50);
                }

                return this.workstation;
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
