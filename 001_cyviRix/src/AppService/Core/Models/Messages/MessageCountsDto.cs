using System.Collections.Generic;

namespace AppService.Core.Models.Messages
{
    public class MessageCountsDto
    {
        public List<MessageCountDetailDto> MessageCountDetails { get; set; }
        public object UrgencyLabels { get; set; }
    }
}
