/*
 * One checklist item's id and whether it is checked.
 */
using System;

namespace AppService.Core.Models.FND.VisitChecklist
{
    public class ChecklistItemDto
    {
        public Guid Id { get; set; }
        public bool IsChecked { get; set; }
    }
}
