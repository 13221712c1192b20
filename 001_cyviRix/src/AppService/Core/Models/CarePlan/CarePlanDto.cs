namespace AppService.Core.Models.CarePlan
{
    public class CarePlanDto
    {
        public object Goals { get; set; }
        public object HealthConcerns { get; set; }
        public object Interventions { get; set; }
    }
}
