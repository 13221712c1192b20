/*
 * Builds the relative request URL for a prescriber search. Optional ids, customer and organization
 * filters come before the paging values, which are always present. The paging overload stores its
 * values on the request first.
 */
using Dralerex.Prescribe.Models.ServiceContracts.Directory;
using System;
using System.Text;

namespace FrameworkBO.Server.PlatformRx
{
    public class PrmPrescriberSearchRequest : PrescribersSearchRequest
    {
        public void AppendQuery(StringBuilder sb, String name, String value)
        {
            if (String.IsNullOrEmpty(value)) return;
            sb.Append(sb.Length == 0 ? "v0/prescribers?" : "&");
            sb.Append(name);
            sb.Append("=");
            // Unlike the other search requests, the value is appended without URL encoding.
            sb.Append(value);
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
            // Each id is written as its own iDs pair, so ids 4 and 9 produce iDs=4&iDs=9.
            if (this.IDs != null) foreach (Int32 id in this.IDs) this.AppendQuery(sb, "iDs", id.ToString());
            if (this.CustomerID != null) this.AppendQuery(sb, "customerID", this.CustomerID.Value.ToString());
            if (this.OrganizationID != null) this.AppendQuery(sb, "organizationID", this.OrganizationID.Value.ToString());

            // The paging pairs are always present, so the path prefix is always written.
            this.AppendQuery(sb, "pageSize", this.PageSize.ToString());
            this.AppendQuery(sb, "startIndex", this.StartIndex.ToString());
            return sb.ToString();
        }
    }
}
