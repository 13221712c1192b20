/*
 * Options for deleting a visit procedure: completion state, the visits it is limited to, and
 * lab-order strikeout.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.VisitProcedures
{
    public class VisitProcedureDeleteRequestDto
    {
        public bool IsCompleted { get; set; }
        public IEnumerable<Guid> RestrictedVisitIds { get; set; }
        public bool StrikeoutLabOrder { get; set; }
    }
}
