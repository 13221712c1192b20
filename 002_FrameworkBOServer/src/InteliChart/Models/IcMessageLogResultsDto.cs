/*
 * One row of a message log summary, grouped by message name and transmission success.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class IcMessageLogResultsDto
    {
        public bool SuccessfullyTransmitted { get; set; }
        public string MessageName { get; set; }
        public int Count { get; set; }
    }
}
