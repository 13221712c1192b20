/*
 * A condition choice with id, display name and color.
 */
namespace AppService.Core.Models.Common
{
    public class ConditionDto
    {
        public string Color { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
