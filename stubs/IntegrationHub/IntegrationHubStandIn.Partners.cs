// The partners behind the integration hub that answer plain look-ups (see IntegrationHubStandIn.cs for the hub itself).
// NPPES (service "NPPES", the NPI registry's GET with number, first_name, last_name and limit as query parameters)
// answers the providers a test stored (AddNppesProvider) whose NPI is the number asked for and whose names match the
// names asked for (case-insensitive; a trailing "*" matches any ending), at most limit of them (10 when 0); a search
// with none of the three is refused with the registry's error.
// Drug savings offers (a JSON request with action RXCouponGeneric or Doceree and the medication's export, Base64, in
// DataExport): the export is kept, decoded (RxCouponExports), and the answer is no offer, as the offer vendors behind
// the hub are not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Stubs.IntegrationHub
{
    /// <summary>An individual provider the NPI registry holds.</summary>
    public class NppesProvider
    {
        public string Number { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Taxonomy { get; set; }
        public string State { get; set; }
    }

    public partial class IntegrationHubStandIn
    {
        public List<NppesProvider> NppesProviders { get; } = new List<NppesProvider>();

        /// <summary>The medication exports of the savings-offer requests the hub took, decoded.</summary>
        public List<string> RxCouponExports { get; } = new List<string>();

        /// <summary>Stores a provider the NPI registry finds.</summary>
        public void AddNppesProvider(string number, string firstName, string lastName, string taxonomy, string state)
        {
            lock (_lock)
            {
                NppesProviders.Add(new NppesProvider { Number = number, FirstName = firstName, LastName = lastName, Taxonomy = taxonomy, State = state });
            }
        }

        /// <summary>Answers a request for a partner this file serves; false for any other.</summary>
        private bool Partner(HubRequest request, XElement dto, out string answer, out int status)
        {
            answer = null;
            status = 0;
            string action = Text(dto, "action");
            if (action == "RXCouponGeneric" || action == "Doceree")
            {
                RxCouponExports.Add(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(Text(dto, "DataExport") ?? string.Empty)));
                status = 200;
                answer = "{\"RXCoupon\":[]}";
                return true;
            }
            if (Prescribing(request, out answer, out status))
                return true;
            if (!string.Equals(request.Service, "NPPES", StringComparison.OrdinalIgnoreCase))
                return false;
            var query = (dto.Element("QueryParams")?.Elements() ?? Enumerable.Empty<XElement>())
                .GroupBy(q => Text(q, "Key") ?? string.Empty).ToDictionary(g => g.Key, g => Text(g.Last(), "Value"));
            status = 200;
            answer = Nppes(query);
            return true;
        }

        private string Nppes(Dictionary<string, string> query)
        {
            string number, first, last, limitText;
            query.TryGetValue("number", out number);
            query.TryGetValue("first_name", out first);
            query.TryGetValue("last_name", out last);
            query.TryGetValue("limit", out limitText);
            if (string.IsNullOrEmpty(number) && string.IsNullOrEmpty(first) && string.IsNullOrEmpty(last))
                return "{\"Errors\":{\"generic\":\"No valid search criteria provided\",\"number\":\"04\"}}";
            int limit;
            if (!int.TryParse(limitText, out limit) || limit <= 0) limit = 10;
            var found = NppesProviders.Where(p => (string.IsNullOrEmpty(number) || p.Number == number)
                    && NameMatches(p.FirstName, first) && NameMatches(p.LastName, last))
                .Take(limit).ToList();
            var results = found.Select(p => "{\"number\":" + p.Number + ",\"enumeration_type\":\"NPI-1\",\"created_epoch\":0,\"last_updated_epoch\":0"
                + ",\"basic\":{\"first_name\":" + Quote(p.FirstName) + ",\"last_name\":" + Quote(p.LastName) + "}"
                + ",\"addresses\":[{\"address_purpose\":\"LOCATION\",\"state\":" + Quote(p.State ?? "") + "}]"
                + ",\"taxonomies\":[{\"desc\":" + Quote(p.Taxonomy ?? "") + ",\"primary\":true}],\"identifiers\":[],\"other_names\":[]}");
            return "{\"result_count\":" + found.Count + ",\"results\":[" + string.Join(",", results) + "]}";
        }

        private static bool NameMatches(string name, string asked)
        {
            if (string.IsNullOrEmpty(asked)) return true;
            if (asked.EndsWith("*")) return (name ?? "").StartsWith(asked.TrimEnd('*'), StringComparison.OrdinalIgnoreCase);
            return string.Equals(name, asked, StringComparison.OrdinalIgnoreCase);
        }
    }
}
