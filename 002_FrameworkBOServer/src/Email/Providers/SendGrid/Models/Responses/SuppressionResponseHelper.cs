/*
 * Merges global and per-group suppression results into one map from each email address to a
 * space-separated token string.
 */
using cyviRix.FrameworkBO.Services.Email.Models;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Models.Responses
{
    internal static class SuppressionResponseHelper
    {
        //Public methods
        public static Dictionary<string, string> BuildSuppressionsAsBlockTokens(
            SuppressionResponseContent_RecipientEmails globalDetails,
            SuppressionResponseContent_RecipientEmailWithGroupDetailsList groupDetails)
        {
            // Global addresses get Unsubscribe first, and group entries then append their id. For
            // example, an address suppressed globally and in groups 3 and 9 maps to "Unsubscribe 3
            // 9 ". Repeated global addresses are skipped, every token ends with a space, and keys
            // compare case-sensitively.
            var foo = new Dictionary<string, string>();

            foreach (var globalItem in globalDetails.RecipientEmails)
            {
                if (!foo.ContainsKey(globalItem))
                    foo.Add(globalItem, "Unsubscribe ");
            }

            // An address missing from the global list starts with just its group id.
            foreach (var item in groupDetails)
            {
                var referenceIdAsText = item.GroupId.ToString();
                if (!foo.ContainsKey(item.Email))
                    foo.Add(item.Email, referenceIdAsText + " ");
                else
                    foo[item.Email] = foo[item.Email] + referenceIdAsText + " ";
            }

            return foo;
        }
    }
}
