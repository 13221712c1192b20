/*
 * Identifies a timespan by a string id and carries nothing else.
 */
namespace AppService.Core.Models.Common
{
    public class TimespanDto
    {
        public string Id { get; set; }
    }
}
