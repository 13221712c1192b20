/*
 * A history group's string id and its name.
 */
namespace AppService.Core.Models.FND.History
{
    public class HistoryGroupDto
    {
        public string HistoryGroupId { get; set; }
        public string Name { get; set; }
    }
}
