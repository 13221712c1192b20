/*
 * The unread count and per-urgency breakdown for one message filter, with an access flag and a
 * permission message.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.Messages
{
    public class MessageCountDetailDto
    {
        public string AccessPermissionMessage { get; set; }
        public bool HasAccessPermission { get; set; }
        public Guid MessageFilterId { get; set; }
        public string MessageFilterName { get; set; }
        public int UnreadMessageCount { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add to it without a null check.
        /// </summary>
        public List<MessageUrgencyDetailDto> UrgencyDetails { get; set; } = new List<MessageUrgencyDetailDto>();
    }
}
