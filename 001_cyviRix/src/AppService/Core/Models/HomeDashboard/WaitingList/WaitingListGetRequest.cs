/*
 * Requests one waiting list by Guid, with an inactive flag and sort orderings taken from the
 * Sorting namespace.
 */
using System;

namespace AppService.Core.Models.HomeDashboard.WaitingList
{
    public class WaitingListGetRequest
    {
        public bool IncludeInactive { get; set; }
        public Guid WaitingListId { get; set; }
        public AppService.Core.Models.HomeDashboard.Sorting.HdSortOrderings SortOrderings { get; set; }
    }
}
