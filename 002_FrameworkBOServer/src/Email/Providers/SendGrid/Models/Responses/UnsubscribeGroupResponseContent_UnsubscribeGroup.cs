/*
 * Declares Json.NET models for unsubscribe group responses. These are a group with id, name,
 * description, last-sent value and default and suppressed flags, a list of groups, and a wrapper
 * whose suppressions property holds such a list. Three response classes bind these contents to the
 * generic SendGridNorsaviaResponse type, and the list class adds a lookup by group id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Responses
{
    public class UnsubscribeGroupResponse_UnsubscribeGroupList
        : cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses.SendGridNorsaviaResponse<
        UnsubscribeGroupResponseContent_UnsubscribeGroupList>
    { }
    
    public class UnsubscribeGroupResponse_UnsubscribeGroup
        : cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses.SendGridNorsaviaResponse<
        UnsubscribeGroupResponseContent_UnsubscribeGroup>
    { }
    
    public class UnsubscribeGroupResponse_UnsubscribeGroupListSuppressions
        : cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses.SendGridNorsaviaResponse<
        UnsubscribeGroupResponseContent_UnsubscribeGroupListSuppressions>
    { }

    public class UnsubscribeGroupResponseContent_UnsubscribeGroupListSuppressions
    {
        /// <summary>
        /// Maps the suppressions JSON property onto the same group list model, so group entries
        /// share one shape.
        /// </summary>
        [JsonProperty(PropertyName = "suppressions")]
        public UnsubscribeGroupResponseContent_UnsubscribeGroupList Suppressions { get; set; }
    }
    
    public class UnsubscribeGroupResponseContent_UnsubscribeGroupList
        :List<UnsubscribeGroupResponseContent_UnsubscribeGroup>
    {
        //Public methods
        public Dictionary<int, UnsubscribeGroupResponseContent_UnsubscribeGroup>  GetMapById()
        {
            // Dictionary.Add throws ArgumentException when two groups share an Id, and an empty
            // list yields an empty map.
            var foo = new Dictionary<int, UnsubscribeGroupResponseContent_UnsubscribeGroup>();

            foreach (var item in this)
                foo.Add(item.Id, item);

            return foo;
        }

        public IList<UnsubscribeGroupResponseContent_UnsubscribeGroup> GetList()
        {
            // Returns this same list, not a copy, so changes made through the result change the
            // list itself.
            return this;
        }
    }
    
    public class UnsubscribeGroupResponseContent_UnsubscribeGroup
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "last_email_sent_at")]
        public string LastEmailSentAt { get; set; }

        [JsonProperty(PropertyName = "is_default")]
        public bool IsDefault { get; set; }

        [JsonProperty(PropertyName = "suppressed")]
        public bool Suppressed { get; set; }
    }
}
