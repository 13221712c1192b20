namespace AppService.Core.Models.CarePlan
{
    public class CarePlanListDto
    {
        public object CarePlans { get; set; }
    }
}
