/*
 * Response holding a single string, Launch_UID, for a launch context.
 */
namespace AppService.Core.Models.Identity
{
    public class SmartFhirLaunchContextResponseDto
    {
        public string Launch_UID { get; set; }
    }
}
