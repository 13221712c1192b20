using System;

namespace AppService.Core.Models.Messages
{
    public class MessageCountDetailDto
    {
        public string AccessPermissionMessage { get; set; }
        public bool HasAccessPermission { get; set; }
        public Guid MessageFilterId { get; set; }
        public string MessageFilterName { get; set; }
        public int UnreadMessageCount { get; set; }
        public object UrgencyDetails { get; set; }
    }
}
