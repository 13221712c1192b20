/*
 * Marker interface with no members; implementing it adds no obligations.
 */
namespace AppService.Core.Models.CarePlan.InterfaceDtos
{
    public interface IGroupedHistoryDto
    {
    }
}
