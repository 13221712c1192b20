using System;
using System.Collections.Generic;
using AppService.Core.Models.InteliChart;

namespace AppService.Core.Models.Users
{
    public class CurrentUser
    {
        public string CachePartition { get; set; }
        public string ClientId { get; set; }
        public string DatabaseName { get; set; }
        public string DatabaseServer { get; set; }
        public string DeviceId { get; set; }
        public string DeviceInformation { get; set; }
        public string Email { get; set; }
        public List<string> Features { get; set; }
        public bool IsPRMUser { get; set; }
        public bool IsReplicationDatabase { get; set; }
        public SendDocumentDataCallbackDto SendDocumentSentTypePreferences { get; set; }
        public AppService.Core.Models.FND.ActivitySinceLastVisit.AslvMessageEventDto.EventTypeDto TokenType { get; set; }
        public Guid UserId { get; set; }
        public AppService.Core.Models.Security.DralanoUserType UserType { get; set; }
        public string Username { get; set; }
    }
}
