/*
 * Pairs a goal operator value with its display name.
 */
namespace AppService.Core.Models.CarePlan
{
    public class GoalOperatorDto
    {
        public cyviRix.Prm.BusinessObject.PatientCP_GoalHistoryBase.Operators Id { get; set; }
        public string Name { get; set; }
    }
}
