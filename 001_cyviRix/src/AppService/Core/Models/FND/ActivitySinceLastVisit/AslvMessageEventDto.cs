/*
 * Keys a message event by MessageId; the nested EventTypeDto pairs an event type id with a flag.
 */
namespace AppService.Core.Models.FND.ActivitySinceLastVisit
{
    public class AslvMessageEventDto
    {
        public class EventTypeDto
        {
            public bool HasFlag { get; set; }
            public string Id { get; set; }
        }

        public string MessageId { get; set; }
    }
}
