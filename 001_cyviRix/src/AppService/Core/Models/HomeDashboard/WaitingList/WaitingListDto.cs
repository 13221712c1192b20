/*
 * Holds the list of waiting list entries.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.HomeDashboard.WaitingList
{
    public class WaitingListDto
    {
        public List<WaitingListDetailDto> Details { get; set; }
    }
}
