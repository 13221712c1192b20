/*
 * Declares no members, so an instance carries no data.
 */
namespace AppService.Core.Models.IMO.ImoProblem.Results
{
    public class AddDxResultsDto
    {
    }
}
