/*
 * Declares no properties, so its instances carry no data.
 */
namespace AppService.Core.Models.FND.Observation
{
    public class FndObservationCustomUserDto
    {
    }
}
