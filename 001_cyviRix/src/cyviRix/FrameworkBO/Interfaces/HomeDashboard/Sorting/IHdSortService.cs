/*
 * Declares the home dashboard sort service. It offers an async list of sort choices for a request
 * and the PropertyComparer array for a sort type and a requested ordering.
 */
using AppService.Core.Models.HomeDashboard.Sorting;
using AppService.Frameworks.Validation;
using Neo.Core;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.HomeDashboard.Sorting
{
    /// <summary>
    /// Sort service for Home Dashboard
    /// </summary>
    public interface IHdSortService
    {
        Task<CommandResult<HdSortListResponse>> GetSortListAsync(ObjectContext objectContext, HdSortListRequest request);

        Task<PropertyComparer[]> GetSortingOptionsAsync(ObjectContext objectContext, HdSortTypes sortType, HdSortOrderings requestedSortOrdering);
    }
}
