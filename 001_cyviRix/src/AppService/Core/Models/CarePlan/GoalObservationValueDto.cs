/*
 * Goal target: an operator, two optional numbers and a text value.
 */
namespace AppService.Core.Models.CarePlan
{
    public class GoalObservationValueDto
    {
        public string GoalValue { get; set; }
        public cyviRix.Prm.BusinessObject.PatientCP_GoalHistoryBase.Operators Operator { get; set; }
        public double? Value1 { get; set; }
        public double? Value2 { get; set; }
    }
}
