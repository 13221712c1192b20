using System;

namespace cyviRix.FrameworkBO.Interfaces.Util.PDPMP
{
    /// <summary>
    /// A prescription drug monitoring partner, its state logins and whether it may be used.
    /// </summary>
    public class PDPMPPartner
    {
        public Guid ListIntegrationPartnerId { get; set; }
        public string Name { get; set; }
        public string AuditName { get; set; }
        public string Url { get; set; }
        public string ProductCode { get; set; }
        public bool IsActive { get; set; }
        public bool IsLicensed { get; set; }
        public bool IsTestMode { get; set; }
        public PDPMPPartnerState[] Configurations { get; set; }
    }
}
