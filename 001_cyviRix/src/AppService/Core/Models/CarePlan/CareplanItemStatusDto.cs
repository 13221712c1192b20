namespace AppService.Core.Models.CarePlan
{
    public class CareplanItemStatusDto
    {
        public string Name { get; set; }
        public string StatusId { get; set; }
    }
}
