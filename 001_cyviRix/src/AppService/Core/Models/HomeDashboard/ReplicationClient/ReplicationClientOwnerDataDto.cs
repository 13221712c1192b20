/*
 * One owner: a name with its person and financial center Guids.
 */
using System;

namespace AppService.Core.Models.HomeDashboard.ReplicationClient
{
    public class ReplicationClientOwnerDataDto
    {
        public Guid FinancialCenterId { get; set; }
        public string Name { get; set; }
        public Guid PersonId { get; set; }
    }
}
