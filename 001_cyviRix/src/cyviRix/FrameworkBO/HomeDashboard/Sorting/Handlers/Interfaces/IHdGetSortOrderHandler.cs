/*
 * Declares an async lookup of a PropertyComparer array for a sort type, where the requested
 * orderings argument may be omitted and then is null.
 */
using System.Threading.Tasks;
using AppService.Core.Models.HomeDashboard.Sorting;
using Neo.Core;

namespace cyviRix.FrameworkBO.HomeDashboard.Sorting.Handlers.Interfaces
{
    public interface IHdGetSortOrderHandler
    {
        Task<PropertyComparer[]> GetSortOrderingsAsync(ObjectContext objectContext, HdSortTypes sortType, HdSortOrderings requestedSortOrderings = null);
    }
}
