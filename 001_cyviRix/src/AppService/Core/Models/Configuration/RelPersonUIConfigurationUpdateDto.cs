/*
 * Declares no members, so an instance carries nothing beyond its type.
 */
namespace AppService.Core.Models.Configuration
{
    public class RelPersonUIConfigurationUpdateDto
    {
    }
}
