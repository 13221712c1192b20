/*
 * Declares no properties, so an instance carries no data at all.
 */
namespace AppService.Core.Models.FND.Demographics
{
    public class FndDemographicsDto
    {
    }
}
