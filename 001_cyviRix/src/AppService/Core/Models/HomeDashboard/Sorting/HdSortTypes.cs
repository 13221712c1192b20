/*
 * Enum with one sort type, WaitingList, whose value is 0.
 */
namespace AppService.Core.Models.HomeDashboard.Sorting
{
    public enum HdSortTypes
    {
        WaitingList
    }
}
