namespace AppService.Core.Models.CarePlan
{
    public class GoalOperatorDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
