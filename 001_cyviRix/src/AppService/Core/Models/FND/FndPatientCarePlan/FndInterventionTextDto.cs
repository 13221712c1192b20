/*
 * Wraps one intervention text string under a lowercase property.
 */
namespace AppService.Core.Models.FND.FndPatientCarePlan
{
    public class FndInterventionTextDto
    {
        public string interventionText { get; set; }
    }
}
