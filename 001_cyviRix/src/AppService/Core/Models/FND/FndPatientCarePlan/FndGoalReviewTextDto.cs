/*
 * Wraps one goal review text string under a lowercase property.
 */
namespace AppService.Core.Models.FND.FndPatientCarePlan
{
    public class FndGoalReviewTextDto
    {
        public string goalReviewText { get; set; }
    }
}
