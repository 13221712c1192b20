/*
 * Declares the JSON shapes of unsubscribe-group and suppression replies. Each content class is
 * paired with a SendGridNorsaviaResponse wrapper that names it as its generic argument. Newtonsoft
 * attributes map snake_case JSON fields such as last_email_sent_at onto the properties, and the
 * group list type can index its entries by id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses
{
    public class UnsubscribeGroupResponse_UnsubscribeGroupList : SendGridNorsaviaResponse<UnsubscribeGroupResponseContent_UnsubscribeGroupList>
    {
    }

    public class UnsubscribeGroupResponse_UnsubscribeGroup : SendGridNorsaviaResponse<UnsubscribeGroupResponseContent_UnsubscribeGroup>
    {
    }

    public class UnsubscribeGroupResponse_UnsubscribeGroupListSuppressions : SendGridNorsaviaResponse<UnsubscribeGroupResponseContent_UnsubscribeGroupListSuppressions>
    {
    }

    /// <summary>
    /// Content whose list sits under a "suppressions" key. It reuses the group list type, so each
    /// entry carries the same group fields and can be indexed with GetMapById.
    /// </summary>
    public class UnsubscribeGroupResponseContent_UnsubscribeGroupListSuppressions
    {
        [JsonProperty(PropertyName = "suppressions")]
        public UnsubscribeGroupResponseContent_UnsubscribeGroupList Suppressions { get; set; }
    }

    public class UnsubscribeGroupResponseContent_UnsubscribeGroupList : List<UnsubscribeGroupResponseContent_UnsubscribeGroup>
    {
        /// <summary>
        /// Builds an id-keyed lookup in list order, e.g. groups with ids 3 and 8 give keys 3 and 8
        /// pointing at those same objects. An empty list gives an empty map. Two groups sharing an
        /// Id make Dictionary.Add throw ArgumentException, so ids must be unique.
        /// </summary>
        public Dictionary<int, UnsubscribeGroupResponseContent_UnsubscribeGroup> GetMapById()
        {
            var mapById = new Dictionary<int, UnsubscribeGroupResponseContent_UnsubscribeGroup>();
            foreach (var unsubscribeGroup in this)
            {
                mapById.Add(unsubscribeGroup.Id, unsubscribeGroup);
            }

            return mapById;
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

        /// <summary>
        /// a public group is visible to customers
        /// a default group are groups that are themselves treated by clients as unsubscribes ("Marketing Emails")
        /// </summary>
        [JsonProperty(PropertyName = "is_default")]
        public bool IsDefault { get; set; }

        ///<summary>
        /// known to be returned, not known to be in request response, but nonconsequential at the time of this writing
        ///</summary>
        [JsonProperty(PropertyName = "suppressed")]
        public bool Suppressed { get; set; }
    }

    public class SuppressionResponse_RecipientEmails : SendGridNorsaviaResponse<SuppressionResponseContent_RecipientEmails>
    {
    }

    public class SuppressionResponse_RecipientEmail : SendGridNorsaviaResponse<SuppressionResponseContent_RecipientEmail>
    {
    }

    /// <summary>
    /// Uses object as its content type; Delete in the suppression service returns this shape, so
    /// its reply body is not mapped to a model.
    /// </summary>
    public class SuppressionResponse_None : SendGridNorsaviaResponse<object>
    {
    }

    public class SuppressionResponseContent_RecipientEmails
    {
        [JsonProperty(PropertyName = "recipient_emails")]
        public List<string> RecipientEmails { get; set; }
    }

    public class SuppressionResponseContent_RecipientEmail
    {
        [JsonProperty(PropertyName = "recipient_email")]
        public string RecipientEmail { get; set; }
    }

    public class SuppressionResponse_RecipientEmailWithGroupDetailsList : SendGridNorsaviaResponse<SuppressionResponseContent_RecipientEmailWithGroupDetailsList>
    {
    }
}
