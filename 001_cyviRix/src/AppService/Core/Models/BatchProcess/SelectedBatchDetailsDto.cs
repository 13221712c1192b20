/*
 * One batch Guid with chosen detail Guids and an IsValid flag for the selection.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.BatchProcess
{
    public class SelectedBatchDetailsDto
    {
        public List<Guid> BatchProcessDetailUids { get; set; }
        public Guid BatchProcessUid { get; set; }
        public bool IsValid { get; set; }
    }
}
