/*
 * Resolves requested sort orderings into PropertyComparer arrays asynchronously, and renders such
 * an array back into a string.
 */
using AppService.Core.Models.HomeDashboard.Sorting;
using Neo.Core;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.HomeDashboard.WaitingList
{
    public interface IHdWaitingListSortOrderService
    {
        Task<PropertyComparer[]> GetSortOrderingsAsync(ObjectContext objectContext, HdSortOrderings requestedSortOrderings);

        string SortOrderingsToString(PropertyComparer[] SortOrderings);
    }
}
