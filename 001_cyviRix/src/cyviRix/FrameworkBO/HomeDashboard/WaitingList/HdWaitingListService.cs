/*
 * Serves the home dashboard waiting list: it reads the detail rows in a resolved sort order and
 * maps them into a response, and it deletes one detail entry together with its links to waiting
 * lists. Reading goes through the sort-order service first, and the comparers it returns are
 * handed to the list query. Each returned view row is then mapped by the injected detail mapper.
 * Deletion works on the supplied ObjectContext and persists its changes with one SaveChanges call.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AppService.Core.Models.HomeDashboard.WaitingList;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.HomeDashboard.WaitingList;
using Neo.Core;
using Neo.Extensions;
using Prm_bo = cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.HomeDashboard.WaitingList
{
    public class HdWaitingListService : IHdWaitingListService
    {
        private readonly IHdGetWaitingList _hdGetWaitingList;
        private readonly IHdWaitingListSortOrderService _hdWaitingListSortOrderService;
        private readonly IAutoTypeMapper<Prm_bo.ViewFindWaitingListDetail, WaitingListDetailDto> _waitingListDetailDtoMapper;

        public HdWaitingListService(
            IHdGetWaitingList hdGetWaitingList,
            IHdWaitingListSortOrderService hdWaitingListSortOrderService,
            IAutoTypeMapper<Prm_bo.ViewFindWaitingListDetail, WaitingListDetailDto> waitingListDetailDtoMapper)
        {
            _hdGetWaitingList = hdGetWaitingList;
            _hdWaitingListSortOrderService = hdWaitingListSortOrderService;
            _waitingListDetailDtoMapper = waitingListDetailDtoMapper;
        }

        public async Task<CommandResult<WaitingListDto>> GetWaitingListAsync(ObjectContext objectContext, WaitingListGetRequest waitingListGetRequest)
        {
            // An empty id is rejected with an exception before any query runs, rather than
            // returned as a failed result.
            if (waitingListGetRequest.WaitingListId == Guid.Empty)
            {
                throw new ArgumentException($"{nameof(GetWaitingListAsync)} requires a non empty waitingListUid.");
            }

            var waitingListDetails = await GetWaitingListDetailsAsync(objectContext, waitingListGetRequest);

            // A null detail collection becomes a failure naming the id; an empty one still
            // succeeds with no details.
            return waitingListDetails != null ?
                CreateResponse(waitingListDetails) :
                CommandResult.Failure<WaitingListDto>($"Unable to get Waiting List {waitingListGetRequest.WaitingListId}");
        }

        public async Task<CommandResult<WaitingListDetailDeleteResponseDto>> DeleteWaitingListDetailAsync(ObjectContext objectContext, Guid waitingListDetailId)
        {
            if (waitingListDetailId == Guid.Empty)
            {
                throw new ArgumentException($"{nameof(DeleteWaitingListDetailAsync)} requires a non empty waitingListDetailId.");
            }

            var relWaitingListWaitingListDetailFsp = new FetchSpecification<Prm_bo.RelWaitingListWaitingListDetail>
            {
                Qualifier = Qualifier.Format("WaitingListDetailUid = {0}", waitingListDetailId)
            };
            var relWaitingListWaitingListDetails = await _hdGetWaitingList.GetRelWaitingListWaitingListDetailListAsync(objectContext, relWaitingListWaitingListDetailFsp);
            // With no link rows for the detail, the method fails without deleting anything, not
            // even the detail itself.
            if (!relWaitingListWaitingListDetails.Any())
            {
                return CommandResult.Failure<WaitingListDetailDeleteResponseDto>("No items found");
            }

            // Every link row for the detail is marked for deletion before the detail itself, and
            // nothing is persisted until the SaveChanges call below.
            foreach (var relWaitingListWaitingListDetail in relWaitingListWaitingListDetails)
            {
                relWaitingListWaitingListDetail.Delete();
            }

            var waitingListDetail = objectContext.GetObject<Prm_bo.WaitingListDetail>(waitingListDetailId);
            waitingListDetail.Delete();

            objectContext.SaveChanges();

            // RefreshRequired is set to true on every successful delete.
            return CommandResult.Success(new WaitingListDetailDeleteResponseDto
            {
                RefreshRequired = true
            });
        }

        private async Task<System.Collections.Generic.IEnumerable<Prm_bo.ViewFindWaitingListDetail>> GetWaitingListDetailsAsync(
            ObjectContext objectContext, 
            WaitingListGetRequest waitingListGetRequest)
        {
            // The requested sort orderings are resolved into property comparers first, because the
            // list query takes them as an argument; a null request passes null orderings on.
            var sortOrderings = await _hdWaitingListSortOrderService.GetSortOrderingsAsync(objectContext, waitingListGetRequest?.SortOrderings);
            var waitingListDetails = await _hdGetWaitingList.GetWaitingListDetailListAsync(objectContext, waitingListGetRequest, sortOrderings);

            return waitingListDetails;
        }

        private WaitingListDto CreateResponse(System.Collections.Generic.IEnumerable<Prm_bo.ViewFindWaitingListDetail> waitingListDetails)
        {
            // Each view row becomes one detail DTO, in the order the query returned them, and
            // ToList runs the mapping once.
            var details = waitingListDetails
                .Select(detail => _waitingListDetailDtoMapper.Map(detail))
                .ToList();

            return new WaitingListDto
            {
                Details = details
            };
        }
    }
}
