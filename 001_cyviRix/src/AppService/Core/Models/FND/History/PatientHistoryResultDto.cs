/*
 * Defines no properties, so each instance is empty of data.
 */
namespace AppService.Core.Models.FND.History
{
    public class PatientHistoryResultDto
    {
    }
}
