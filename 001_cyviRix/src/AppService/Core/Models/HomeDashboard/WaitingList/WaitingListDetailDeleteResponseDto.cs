/*
 * Tells the caller whether a refresh is required after a delete.
 */
namespace AppService.Core.Models.HomeDashboard.WaitingList
{
    public class WaitingListDetailDeleteResponseDto
    {
        public bool RefreshRequired { get; set; }
    }
}
