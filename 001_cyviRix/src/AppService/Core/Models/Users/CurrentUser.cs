/*
 * Identity and routing data for one user: ids, email, device details, database server and name,
 * cache partition, a feature list, a token type and a user type. TokenType is a flags enum, so one
 * user can carry several token kinds at once. Test it with HasFlag or a bitwise AND, not with
 * equality.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.Security;

namespace AppService.Core.Models.Users
{
    public class CurrentUser
    {
        public enum SendDocumentSentTypePreferences
        {
            None,
            DefaultToFax,
            FaxElseDirectMessage,
            ImagingApp
        }

        public string CachePartition { get; set; }
        public string ClientId { get; set; }
        public string DatabaseName { get; set; }
        public string DatabaseServer { get; set; }
        public string DeviceId { get; set; }
        public string DeviceInformation { get; set; }
        public string Email { get; set; }
        public IList<string> Features { get; set; }
        public bool IsPRMUser { get; set; }
        public bool IsReplicationDatabase { get; set; }
        public TokenType TokenType { get; set; }
        public Guid UserId { get; set; }
        public DralanoUserType UserType { get; set; }
        public string Username { get; set; }
    }
}
