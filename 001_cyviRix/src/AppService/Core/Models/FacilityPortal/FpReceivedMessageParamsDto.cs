/*
 * Filters received messages by completion state and a set of sub type ids.
 */
namespace AppService.Core.Models.FacilityPortal
{
    public class FpReceivedMessageParamsDto
    {
        public bool Completed { get; set; }
        public System.Collections.Generic.IEnumerable<System.Guid> SelectedMessageSubTypeIds { get; set; }
    }
}
