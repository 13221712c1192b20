using System;
using cyviRix.Framework.Reporting;

namespace cyviRix.FrameworkBO.Services.IntegrationPartner
{
    /// <summary>
    /// Which integration partner's transmission configurations get mailboxes, in test or production mode.
    /// </summary>
    public class CreateMailboxArgs
    {
        public Guid IntegrationPartnerUid { get; set; }
        public bool TestMode { get; set; }
        public WorkflowLog WorkflowLog { get; set; }
    }
}
