/*
 * Pairs a batch's Guid identifier with its display name.
 */
using System;

namespace AppService.Core.Models.FND.VisitInformation
{
    public class ARBatchDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
