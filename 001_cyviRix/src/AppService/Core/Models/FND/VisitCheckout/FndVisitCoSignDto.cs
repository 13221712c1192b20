/*
 * One co-sign choice: name, co-sign and supervisor relation ids, and flags for having a co-sign
 * and for messaging.
 */
using System;

namespace AppService.Core.Models.FND.VisitCheckout
{
    public class FndVisitCoSignDto
    {
        public Guid CoSignId { get; set; }
        public bool HasCosign { get; set; }
        public bool IsMessage { get; set; }
        public string Name { get; set; }
        public Guid RelProviderSupervisorId { get; set; }
    }
}
