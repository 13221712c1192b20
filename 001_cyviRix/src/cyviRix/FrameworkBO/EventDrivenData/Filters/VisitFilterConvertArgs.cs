/*
 * Pairs a ListFilterParams value with a user Guid so both travel as one object.
 */
using System;

namespace cyviRix.FrameworkBO.EventDrivenData.Filters
{
    internal class VisitFilterConvertArgs
    { 
        public ListFilterParams FilterParams{ get; set; } 
        public Guid UserId { get; set; } 

    }
}
