/*
 * Wraps a single goal text string under a lowercase property.
 */
namespace AppService.Core.Models.FND.FndPatientCarePlan
{
    public class FndGoalTextDto
    {
        public string goalText { get; set; }
    }
}
