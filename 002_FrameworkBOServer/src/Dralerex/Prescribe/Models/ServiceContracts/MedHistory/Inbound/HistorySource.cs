/*
 * Source of a history record: an optional type plus a description.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory.Inbound
{
    public class HistorySource
    {
        public HistorySourceType? Type { get; set; }

        public string Description { get; set; }
    }
}
