/*
 * Declares no members, so an instance carries no data beyond its type.
 */
namespace AppService.Core.Models.FND.ActivitySinceLastVisit
{
    public class AslvVisitDto
    {
    }
}
