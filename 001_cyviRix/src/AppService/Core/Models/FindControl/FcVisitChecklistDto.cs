/*
 * Carries a visit checklist: its id, name, notes, inactive and user-defined flags, and the list of
 * its checklist items.
 */
namespace AppService.Core.Models.FindControl
{
    public class FcVisitChecklistDto
    {
        public System.Collections.Generic.List<AppService.Core.Models.FND.VisitChecklist.ChecklistItemDto> CheckListItems { get; set; }
        public string Id { get; set; }
        public bool Inactive { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public bool UserDefined { get; set; }
    }
}
