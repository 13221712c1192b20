using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// An account whose billing balance is to be removed from the portal.
    /// </summary>
    public class DeletePatientBillingBalanceOutOfDateDto
    {
        public Guid AccountResponsiblePartyUid { get; set; }
        public string AccountNumber { get; set; }
    }
}
