/*
 * Declares an asynchronous lookup that turns an HdSortListRequest into an HdSortListResponse,
 * wrapped in a CommandResult, within a given ObjectContext.
 */
using System.Threading.Tasks;
using AppService.Core.Models.HomeDashboard.Sorting;
using AppService.Frameworks.Validation;
using Neo.Core;

namespace cyviRix.FrameworkBO.HomeDashboard.Sorting.Handlers.Interfaces
{
    public interface IHdGetSortListHandler
    {
        Task<CommandResult<HdSortListResponse>> GetSortListAsync(ObjectContext objectContext, HdSortListRequest request);
    }
}
