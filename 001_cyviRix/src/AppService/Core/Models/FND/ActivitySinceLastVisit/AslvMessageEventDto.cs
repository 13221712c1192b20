using System;

namespace AppService.Core.Models.FND.ActivitySinceLastVisit
{
    public class AslvMessageEventDto
    {
        public class EventTypeDto
        {
        }

        public Guid EventTypeDto.MessageId { get; set; }
        public string MessageId { get; set; }
    }
}
