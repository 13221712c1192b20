/*
 * One urgency choice with id, name, color, and whether it is the default.
 */
namespace AppService.Core.Models.Attachments
{
    public class UrgencyDto
    {
        public string Color { get; set; }
        public string Id { get; set; }
        public bool IsDefault { get; set; }
        public string Name { get; set; }
    }
}
