/*
 * Builds the relative request URL for a customer search from the request's filter properties. Each
 * set filter becomes an escaped name=value pair, and paging values are always added last. The
 * overload that takes paging values stores them on the request before building, so the object
 * keeps them afterwards.
 */
using Dralerex.Prescribe.Models.ServiceContracts.Directory;
using System;
using System.Text;

namespace FrameworkBO.Server.PlatformRx
{
    public class PrmCustomersSearchRequest : CustomersSearchRequest
    {
        public void AppendQuery(StringBuilder sb, String name, String value)
        {
            if (String.IsNullOrEmpty(value)) return;
            // The first pair written puts the path and '?' in front; every later pair starts with
            // '&'. Empty values are skipped and never start the string.
            sb.Append(sb.Length == 0 ? "v1/customers?" : "&");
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
            if (!String.IsNullOrEmpty(this.ExternalID)) this.AppendQuery(sb, "externalID", this.ExternalID);
            // Nullable values are written only when they are set, using their ToString text.
            if (this.Key != null) this.AppendQuery(sb, "key", this.Key.Value.ToString());
            if (this.CustomerType != null) this.AppendQuery(sb, "customerType", this.CustomerType.Value.ToString());
            if (this.Version != null) this.AppendQuery(sb, "version", this.Version.Value.ToString());
            // pageSize and startIndex are always written, so the result always begins with the
            // path. For example, Name "A B" with page size 20 from index 0 gives
            // v1/customers?name=A%20B&pageSize=20&startIndex=0.
            this.AppendQuery(sb, "pageSize", this.PageSize.ToString());
            this.AppendQuery(sb, "startIndex", this.StartIndex.ToString());
            return sb.ToString();
        }
    }
}
