namespace AppService.Core.Models.CarePlan
{
    public class GoalObservationValueDto
    {
        public object Value1 { get; set; }
        public object Value2 { get; set; }
    }
}
