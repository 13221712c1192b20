using AppService.Core.Models.HomeDashboard.WaitingList;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.HomeDashboard.WaitingList
{
    /// <summary>
    /// Service for Waiting List for Home Dashboard
    /// </summary>
    public interface IHdWaitingListService
    {
        /// <summary>
        /// Loads the waiting list described by the request.
        /// </summary>
        Task<CommandResult<WaitingListDto>> GetWaitingListAsync(ObjectContext objectContext, WaitingListGetRequest waitingListGetRequest);

        /// <summary>
        /// Deletes a Waiting List Detail
        /// </summary>
        Task<CommandResult<WaitingListDetailDeleteResponseDto>> DeleteWaitingListDetailAsync(ObjectContext objectContext, Guid waitingListDetailId);
    }
}
