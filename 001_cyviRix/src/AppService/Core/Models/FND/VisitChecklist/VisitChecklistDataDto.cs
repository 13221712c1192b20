/*
 * A visit's checklist record: its own id, the visit id, and each item's checked state.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FND.VisitChecklist
{
    public class VisitChecklistDataDto
    {
        public Guid VisitChecklistDataId { get; set; }
        public List<ChecklistItemDto> VisitChecklistItems { get; set; }
        public Guid VisitId { get; set; }
    }
}
