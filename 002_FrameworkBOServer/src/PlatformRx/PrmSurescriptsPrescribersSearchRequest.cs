/*
 * Builds the relative request URL for a Surescripts prescriber search. Name, location, identifier
 * and account filters that are set become escaped pairs in a fixed order, and page size and start
 * index always close the string. The three-argument overload writes paging and the last-modified
 * date onto this request first.
 */
using Dralerex.Prescribe.Models.ServiceContracts.Directory;
using System;
using System.Text;

namespace FrameworkBO.Server.PlatformRx
{
    public class PrmSurescriptsPrescribersSearchRequest : SurescriptsPrescribersSearchRequest
    {

        /// <summary>
        /// Private, so GetQueryString is the only way callers build the URL.
        /// </summary>
        private void AppendQuery(StringBuilder sb, string name, string value)
        {
            if (string.IsNullOrEmpty(value)) return;
            // Only the first parameter writes the v1 prescribers path and '?'. Later parameters
            // write '&'. Values are URL encoded.
            sb.Append(sb.Length == 0 ? "v1/surescripts-prescribers?" : "&");
            sb.Append(name);
            sb.Append("=");
            sb.Append(Uri.EscapeDataString(value));
        }

        /// <summary>
        /// Passing a null date clears the last-modified filter for this and any later build.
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

            if (!string.IsNullOrEmpty(this.LastName))
                this.AppendQuery(sb, "lastName", this.LastName);

            if (!string.IsNullOrEmpty(this.FirstName))
                this.AppendQuery(sb, "firstName", this.FirstName);

            if (!string.IsNullOrEmpty(this.MiddleName))
                this.AppendQuery(sb, "middleName", this.MiddleName);

            if (!string.IsNullOrEmpty(this.ClinicName))
                this.AppendQuery(sb, "clinicName", this.ClinicName);

            if (!string.IsNullOrEmpty(this.City))
                this.AppendQuery(sb, "city", this.City);

            if (!string.IsNullOrEmpty(this.State))
                this.AppendQuery(sb, "state", this.State);

            if (!string.IsNullOrEmpty(this.Zip))
                this.AppendQuery(sb, "zip", this.Zip);

            // Parameter names are written exactly as given here, including the casing of nPI and
            // sPI.
            if (!string.IsNullOrEmpty(this.NPI))
                this.AppendQuery(sb, "nPI", this.NPI);

            // Each non-empty SPI value is written as a separate sPI pair, and null or empty
            // entries are skipped.
            if (this.SPI != null)
                foreach (var spi in this.SPI)
                    if (!string.IsNullOrEmpty(spi))
                        this.AppendQuery(sb, "sPI", spi);

            if (!string.IsNullOrEmpty(this.DEA))
                this.AppendQuery(sb, "dea", this.DEA);

            if (!string.IsNullOrEmpty(this.OrganizationId))
                this.AppendQuery(sb, "organizationId", this.OrganizationId);

            // Account is written only when it has a value, using that value's ToString text.
            if (this.Account != null)
                this.AppendQuery(sb, "account", this.Account.Value.ToString());

            if (!string.IsNullOrEmpty(this.PartnerAccount))
                this.AppendQuery(sb, "partnerAccount", this.PartnerAccount);

            if (!string.IsNullOrEmpty(this.DirectAddress))
                this.AppendQuery(sb, "directAddress", this.DirectAddress);

            // The short date text follows the current culture, and its separators are
            // percent-encoded when the pair is appended.
            if (this.LastModifiedDate != null)
                this.AppendQuery(sb, "lastModifiedDate", this.LastModifiedDate.Value.ToShortDateString());

            // Page size and start index are always written, so the result always starts with the
            // prescribers path.
            this.AppendQuery(sb, "pageSize", this.PageSize.ToString());

            this.AppendQuery(sb, "startIndex", this.StartIndex.ToString());

            return sb.ToString();
        }
    }
}
