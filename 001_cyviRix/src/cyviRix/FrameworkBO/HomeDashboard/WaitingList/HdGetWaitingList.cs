/*
 * Loads waiting list data through an async object context. Detail rows come from a named query
 * with parameters, and relation rows come from a caller-built fetch specification. Sort orderings
 * are turned into a string by the injected sort order service before being passed as a query
 * parameter. Both methods materialise their results into lists before returning them.
 */
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces.HomeDashboard.WaitingList;
using Neo.Extensions;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.HomeDashboard.WaitingList;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.HomeDashboard.WaitingList
{
    public class HdGetWaitingList : IHdGetWaitingList
    {
        private readonly IHdWaitingListSortOrderService _hdWaitingListSortOrderService;

        public HdGetWaitingList(IHdWaitingListSortOrderService hdWaitingListSortOrderService)
        {
            _hdWaitingListSortOrderService = hdWaitingListSortOrderService;
        }

        public async Task<IEnumerable<ViewFindWaitingListDetail>> GetWaitingListDetailListAsync(IObjectContextAsync objectContext, WaitingListGetRequest waitingListGetRequest, PropertyComparer[] sortOrderings)
        {
            // The object array alternates parameter names and values. The sort orderings travel as
            // one string produced by the sort order service.
            var waitingListDetails = await objectContext.GetObjectsAsync<ViewFindWaitingListDetail>(
                    "LoadWaitingListDetailByWaitingListUid",
                    new object[] { "@WaitingListUid", waitingListGetRequest.WaitingListId,
                                   "@Inactive", waitingListGetRequest.IncludeInactive,
                                   "@SortOrderings", _hdWaitingListSortOrderService.SortOrderingsToString(sortOrderings)});

            // ToList runs the enumeration here, so callers get a completed list rather than a
            // deferred sequence.
            return waitingListDetails.ToList();
        }

        public async Task<IEnumerable<RelWaitingListWaitingListDetail>> GetRelWaitingListWaitingListDetailListAsync(IObjectContextAsync objectContext, FetchSpecification<RelWaitingListWaitingListDetail> fs)
        {
            // Filtering and ordering come entirely from the caller's fetch specification.
            var relations = await objectContext.GetObjectsAsync<RelWaitingListWaitingListDetail>(fs);

            return relations.ToList();
        }
    }
}
