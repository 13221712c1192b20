/*
 * Memberless class used as the element type of statement batch details.
 */
namespace AppService.Core.Models.BatchProcess
{
    public class ViewBatchProcessDetailStatementsDto
    {
    }
}
