/*
 * Builds the relative request URL for an organization search. Filters that are set become escaped
 * query pairs after the path, and page size and start index always end the string. The
 * two-argument overload assigns the paging properties on this request before building the URL.
 */
using Dralerex.Prescribe.Models.ServiceContracts.Directory;
using System;
using System.Text;

namespace FrameworkBO.Server.PlatformRx
{
    public class PrmOrganizationSearchRequest : OrganizationsSearchRequest
    {
        public void AppendQuery(StringBuilder sb, String name, String value)
        {
            if (String.IsNullOrEmpty(value)) return;
            // Whichever pair is written first brings the path and '?'; later pairs start with '&'.
            sb.Append(sb.Length == 0 ? "v0/organizations?" : "&");
            sb.Append(name);
            sb.Append("=");
            sb.Append(Uri.EscapeDataString(value));
        }

        public string GetQueryString(int startIndex, int pageSize)
        {
            this.StartIndex = startIndex;
            this.PageSize = pageSize;
            return this.GetQueryString();
        }

        public string GetQueryString()
        {
            var sb = new StringBuilder();
            if (!String.IsNullOrEmpty(this.Name)) this.AppendQuery(sb, "name", this.Name);
            if (this.CustomerID != null) this.AppendQuery(sb, "customerID", this.CustomerID.Value.ToString());
            if (!String.IsNullOrEmpty(this.ExternalID)) this.AppendQuery(sb, "externalID", this.ExternalID);
            // Paging values are always non-empty, so even a request with no filters produces the
            // path with pageSize and startIndex.
            this.AppendQuery(sb, "pageSize", this.PageSize.ToString());
            this.AppendQuery(sb, "startIndex", this.StartIndex.ToString());
            return sb.ToString();
        }
    }
}
