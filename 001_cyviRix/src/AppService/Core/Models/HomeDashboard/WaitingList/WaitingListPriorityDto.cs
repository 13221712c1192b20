/*
 * One priority level: its id, name, priority string and color.
 */
namespace AppService.Core.Models.HomeDashboard.WaitingList
{
    public class WaitingListPriorityDto
    {
        public string Color { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Priority { get; set; }
    }
}
