/*
 * Count details per filter, plus urgency labels; UrgencyLabels starts empty, but
 * MessageCountDetails starts null.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.Messages
{
    public class MessageCountsDto
    {
        public List<MessageCountDetailDto> MessageCountDetails { get; set; }
        public List<string> UrgencyLabels { get; set; } = new List<string>();
    }
}
