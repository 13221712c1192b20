/*
 * Builds the relative request URL for a search of Surescripts organizations. The overload that
 * takes paging values and a last-modified date writes all three onto the request and then builds
 * the string. Filters that are set are written in a fixed order before the paging pairs, which
 * always come last.
 */
using Dralerex.Prescribe.Models.ServiceContracts.Directory;
using System;
using System.Text;

namespace FrameworkBO.Server.PlatformRx
{
    public class PrmSurescriptsOrganizationsSearchRequest: SurescriptsOrganizationsSearchRequest
    {

        /// <summary>
        /// This is private, so query strings can be built only through GetQueryString.
        /// </summary>
        private void AppendQuery(StringBuilder sb, String name, String value)
        {
            if (String.IsNullOrEmpty(value)) return;
            // The first parameter written carries the v0 organizations path and '?'. Empty values
            // are skipped and values are URL encoded.
            sb.Append(sb.Length == 0 ? "v0/surescripts-organizations?" : "&");
            sb.Append(name);
            sb.Append("=");
            sb.Append(Uri.EscapeDataString(value));
        }

        /// <summary>
        /// A null lastModifiedDate clears any date set earlier, so that filter is left out of the
        /// query.
        /// </summary>
        public string GetQueryString(int startIndex, int pageSize, DateTime? lastModifiedDate)
        {
            this.StartIndex = startIndex;
            this.PageSize = pageSize;
           this.LastModifiedDate = lastModifiedDate;
            return this.GetQueryString();
        }

        public string GetQueryString()
        {
            var sb = new StringBuilder();
            if (!String.IsNullOrEmpty(this.OrganizationId)) this.AppendQuery(sb, "organizationId", this.OrganizationId);
            if (!String.IsNullOrEmpty(this.ParentOrganizationId)) this.AppendQuery(sb, "parentOrganizationId", this.ParentOrganizationId);
            // Account is written through its own ToString rather than through Value.
            if (this.Account != null) this.AppendQuery(sb, "account", this.Account.ToString());
            if (!String.IsNullOrEmpty(this.PartnerAccount)) this.AppendQuery(sb, "partnerAccount", this.PartnerAccount);
            if (!String.IsNullOrEmpty(this.Name)) this.AppendQuery(sb, "name", this.Name);
            if (!String.IsNullOrEmpty(this.DirectAddress)) this.AppendQuery(sb, "directAddress", this.DirectAddress);
            // The date is written in the current culture's short date format, and any separators
            // such as '/' are then percent-encoded by AppendQuery.
            if (this.LastModifiedDate != null) this.AppendQuery(sb, "lastModifiedDate", this.LastModifiedDate.Value.ToShortDateString());
            // Paging pairs are always added, so the result is never empty and always carries the
            // path.
            this.AppendQuery(sb, "pageSize", this.PageSize.ToString());
            this.AppendQuery(sb, "startIndex", this.StartIndex.ToString());
            return sb.ToString();
        }
    }
}
