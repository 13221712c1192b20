/*
 * Declares a class with no members; instances carry no data.
 */
namespace AppService.Core.Models.CombinedUDS
{
    public class UdsHealthCenterReportingData
    {
    }
}
