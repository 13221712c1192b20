namespace AppService.Core.Models.FND.ActivitySinceLastVisit
{
    public class AslvMessageEventDto
    {
        public string MessageId { get; set; }
    }
}
