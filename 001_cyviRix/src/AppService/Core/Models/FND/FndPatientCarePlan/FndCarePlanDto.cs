/*
 * Contains no members, so its instances carry no values.
 */
namespace AppService.Core.Models.FND.FndPatientCarePlan
{
    public class FndCarePlanDto
    {
    }
}
