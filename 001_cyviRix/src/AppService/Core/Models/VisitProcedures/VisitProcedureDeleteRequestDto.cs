using System;
using System.Collections.Generic;

namespace AppService.Core.Models.VisitProcedures
{
    public class VisitProcedureDeleteRequestDto
    {
        public bool IsCompleted { get; set; }
        public List<Guid> RestrictedVisitIds { get; set; }
        public bool StrikeoutLabOrder { get; set; }
    }
}
