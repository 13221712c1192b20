using System;

namespace cyviRix.Framework.Security
{
    /// <summary>
    /// Who asked for an audited action, and from which machine: written with the audit rows of the
    /// documents a chart print produces.
    /// </summary>
    public class AuditData
    {
        public AuditData(Guid userUid, string login, string machineName)
        {
            UserUid = userUid;
            Login = login;
            MachineName = machineName;
        }

        public Guid UserUid { get; set; }
        public string Login { get; set; }
        public string MachineName { get; set; }
    }
}
