/*
 * Adds nothing to VendorIdBase and only gives that base a request type of its own.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class PollUpdatesRequestDto : VendorIdBase
    {
    }
}
