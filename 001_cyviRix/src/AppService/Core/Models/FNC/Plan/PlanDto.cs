/*
 * Declares no members, so an instance carries no data beyond its type.
 */
namespace AppService.Core.Models.FNC.Plan
{
    public class PlanDto
    {
    }
}
