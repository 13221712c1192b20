using System;

namespace AppService.Core.Models.HomeDashboard.ReplicationClient
{
    public class ReplicationClientOwnerDataDto
    {
        public string FinancialCenterId { get; set; }
        public string Name { get; set; }
        public Guid PersonId { get; set; }
    }
}
