/*
 * One urgency level's Guid, name, color code and nullable message count.
 */
using System;

namespace AppService.Core.Models.Messages
{
    public class MessageUrgencyDetailDto
    {
        public string UrgencyColorCode { get; set; }
        public int? UrgencyCount { get; set; }
        public Guid UrgencyId { get; set; }
        public string UrgencyName { get; set; }
    }
}
