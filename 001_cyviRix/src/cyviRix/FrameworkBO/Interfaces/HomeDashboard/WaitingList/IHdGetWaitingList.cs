/*
 * Declares async queries for waiting list data. One reads detail rows from a get request, ordered
 * by caller-supplied comparers; the other reads the rows linking waiting lists to details through
 * a FetchSpecification.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.HomeDashboard.WaitingList
{
    public interface IHdGetWaitingList
    {
        /// <summary>
        /// The sort order arrives as a PropertyComparer array, the same type that
        /// IHdWaitingListSortOrderService.GetSortOrderingsAsync yields.
        /// </summary>
        Task<IEnumerable<ViewFindWaitingListDetail>> GetWaitingListDetailListAsync(IObjectContextAsync objectContext,
                                                                                   AppService.Core.Models.HomeDashboard.WaitingList.WaitingListGetRequest waitingListGetRequest,
                                                                                   PropertyComparer[] sortOrderings);

        Task<IEnumerable<RelWaitingListWaitingListDetail>> GetRelWaitingListWaitingListDetailListAsync(IObjectContextAsync objectContext,
                                                                                                        FetchSpecification<RelWaitingListWaitingListDetail> fs);
    }
}
