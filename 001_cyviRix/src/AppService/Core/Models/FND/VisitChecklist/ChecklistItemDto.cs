namespace AppService.Core.Models.FND.VisitChecklist
{
    public class ChecklistItemDto
    {
        public string Id { get; set; }
        public bool IsChecked { get; set; }
    }
}
