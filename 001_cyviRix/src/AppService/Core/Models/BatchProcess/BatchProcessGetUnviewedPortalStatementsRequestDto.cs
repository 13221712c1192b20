/*
 * Two day counts that bound the search for unviewed portal statements.
 */
namespace AppService.Core.Models.BatchProcess
{
    public class BatchProcessGetUnviewedPortalStatementsRequestDto
    {
        public int DaysSinceStatementXmlGenerated { get; set; }
        public int DaysToLookBack { get; set; }
    }
}
