using System;

namespace AppService.Core.Models.HomeDashboard.WaitingList
{
    public class WaitingListGetRequest
    {
        public bool IncludeInactive { get; set; }
        public Guid WaitingListId { get; set; }
    }
}
