/*
 * Declares no members, so an instance holds no data beyond its type.
 */
namespace AppService.Core.Models.FND.ActivitySinceLastVisit
{
    public class AslvLabDto
    {
    }
}
