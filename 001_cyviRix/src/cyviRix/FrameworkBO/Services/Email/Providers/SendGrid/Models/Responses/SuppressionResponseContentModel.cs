#region using

using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

#endregion

#region FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses

namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses
{
    /// <summary>
    /// Deserialization target for the group suppressions list, where each entry pairs one recipient
    /// with one group. A recipient may appear once per group.
    /// </summary>
    public class SuppressionResponseContent_RecipientEmailWithGroupDetailsList : List<SuppressionResponseContent_RecipientEmailWithGroupDetails>
    {

    }

    public class SuppressionResponseContent_RecipientEmailWithGroupDetails
    {
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "group_id")]
        public int GroupId { get; set; }

        [JsonProperty(PropertyName = "group_name")]
        public string GroupName { get; set; }

        /// <summary>
        /// Holds the timestamp as an int, as the service returns it, not converted to a DateTime.
        /// </summary>
        [JsonProperty(PropertyName = "created_at")]
        public int CreatedAt { get; set; }
    }

    public class SuppressionResponse_RecipientEmailWithCreated_List : SendGridNorsaviaResponse<SuppressionResponseContent_RecipientEmailWithCreated_List>
    {
    }

    /// <summary>
    /// The inherited list holds the deserialized array items. RecipientEmailsWithCreated is a
    /// separate property that the JSON array does not fill.
    /// </summary>
    public class SuppressionResponseContent_RecipientEmailWithCreated_List : List<SuppressionResponseContent_RecipientEmailWithCreated>
    {
        public List<SuppressionResponseContent_RecipientEmailWithCreated> RecipientEmailsWithCreated { get; set; }
    }

    public class SuppressionResponseContent_RecipientEmailWithCreated
    {
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "created")]
        public int Created { get; set; }
    }

    internal static class SuppressionResponseHelper
    {
        /// <summary>
        /// Build a Dictionary mapping recipient (a.k.a To) email address to "blocks" tokens for replacement to unsubscribe from email group(s)
        /// Global suppression will be just "Unsubscribe ", and combined with group suppression, it would be
        /// "Unsubscribe 5912 6624 "
        /// </summary>
        public static Dictionary<string, string> BuildSuppressionsAsBlockTokens(
             SuppressionResponseContent_RecipientEmails globalDetails,
             SuppressionResponseContent_RecipientEmailWithGroupDetailsList groupDetails)
        {
            //first, get the global suppression(s)
            Dictionary<string, string> retval = new Dictionary<string, string>();
            // Global suppressions go in first, so a globally suppressed recipient's value always
            // starts with "Unsubscribe ".
            foreach (var email in globalDetails.RecipientEmails)
            {
                // Skips duplicate addresses, because Dictionary.Add would throw on a repeated key.
                if (!retval.ContainsKey(email))
                {
                    retval.Add(email, "Unsubscribe "); //NOTE: Must keep trailing blank space because tokens are word-delimited
                }
            }

            //then if any group suppressions, add individual tokens based on groupId
            foreach (var entry in groupDetails)
            {
                // Each group id becomes its own word-delimited token. For example, groups 5912 and
                // 6624 for one recipient give "5912 6624 ".
                var token = entry.GroupId.ToString();
                if (!retval.ContainsKey(entry.Email))
                {
                    retval.Add(entry.Email, token + " ");
                }
                else
                {
                    // Appends rather than replaces, so several groups (and any global token) add
                    // up in the order they are listed.
                    retval[entry.Email] = retval[entry.Email] + token + " ";
                }
            }

            return retval;
        }
    }
}

#endregion
