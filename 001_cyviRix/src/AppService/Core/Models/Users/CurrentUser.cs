using System;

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
        public string[] Features { get; set; }
        public bool IsPRMUser { get; set; }
        public bool IsReplicationDatabase { get; set; }
        public AppService.Core.Models.Security.TokenType TokenType { get; set; }
        public Guid UserId { get; set; }
        public AppService.Core.Models.Security.DralanoUserType UserType { get; set; }
        public string Username { get; set; }
    }
}
