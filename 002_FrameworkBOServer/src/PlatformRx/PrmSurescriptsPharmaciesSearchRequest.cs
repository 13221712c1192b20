/*
 * Builds the relative request URL for a Surescripts pharmacy search. The paging overload stores
 * the start index, page size and last-modified date on the request and then builds the string. Set
 * filters are written in a fixed order, list filters repeat their name once for each non-empty
 * entry, and paging always comes last. The path that prefixes the string depends on a flag in
 * PlatformRxUtil.
 */
using Dralerex.Prescribe.Models.ServiceContracts.Directory;
using System;
using System.Text;

namespace FrameworkBO.Server.PlatformRx
{
    public class PrmSurescriptsPharmaciesSearchRequest : SurescriptsPharmaciesSearchRequest
    {

        private void AppendQuery(StringBuilder sb, string name, string value)
        {
            // Null or empty values are skipped, so a name never appears with an empty value.
            // Values are URL encoded before they are appended.
            if (string.IsNullOrEmpty(value)) return;
            // When PlatformRxUtil.VALIDATE_IDENTITY is set the path is v0/surescripts-pharmacies,
            // and otherwise it is v0/pharmacies. The flag is read each time the first pair is
            // written.
            sb.Append(sb.Length == 0 ? (PlatformRxUtil.VALIDATE_IDENTITY ? "v0/surescripts-pharmacies?" : "v0/pharmacies?") : "&");
            sb.Append(name);
            sb.Append("=");
            sb.Append(Uri.EscapeDataString(value));
        }

        /// <summary>
        /// A null lastModifiedDate removes the date filter from any later build on this request.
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

            if (!string.IsNullOrEmpty(this.Name))
                this.AppendQuery(sb, "name", this.Name);

            // The Undefined value leaves the name search type out; other values are written by
            // their enum name.
            if (this.NameSearchType != NameSearchType.Undefined)
                this.AppendQuery(sb, "nameSearchType", this.NameSearchType.ToString());

            if (!string.IsNullOrEmpty(this.Address))
                this.AppendQuery(sb, "address", this.Address);

            if (!string.IsNullOrEmpty(this.Phone))
                this.AppendQuery(sb, "phone", this.Phone);

            // Each non-empty area code is its own pair, so codes 212 and 718 give
            // areaCodes=212&areaCodes=718.
            if (this.AreaCodes != null)
                foreach (var areaCode in this.AreaCodes)
                    if (!string.IsNullOrEmpty(areaCode))
                        this.AppendQuery(sb, "areaCodes", areaCode);

            if (!string.IsNullOrEmpty(this.Fax))
                this.AppendQuery(sb, "fax", this.Fax);

            if (!string.IsNullOrEmpty(this.City))
                this.AppendQuery(sb, "city", this.City);

            if (!string.IsNullOrEmpty(this.State))
                this.AppendQuery(sb, "state", this.State);

            if (this.Zip != null)
                foreach (var zip in this.Zip)
                    if (!string.IsNullOrEmpty(zip))
                        this.AppendQuery(sb, "zip", zip);

            if (!string.IsNullOrEmpty(this.CrossStreet))
                this.AppendQuery(sb, "crossStreet", this.CrossStreet);

            // Flags such as this one are written only when true, so false and absent produce the
            // same URL.
            if (this.SortDescending)
                this.AppendQuery(sb, "sortDescending", "true");

            if (this.Ncpdpids != null)
                foreach (var ncpdpids in this.Ncpdpids)
                    if (!string.IsNullOrEmpty(ncpdpids))
                        this.AppendQuery(sb, "ncpdpids", ncpdpids);

            if (this.Npis != null)
                foreach (var npi in this.Npis)
                    if (!string.IsNullOrEmpty(npi))
                        this.AppendQuery(sb, "npis", npi);

            // The four specialty and service-level filters are written with their ToString text
            // whenever they are non-null.
            if (this.ExcludeSpecialties != null)
                this.AppendQuery(sb, "excludeSpecialties", this.ExcludeSpecialties.ToString());

            if (this.RequireSpecialties != null)
                this.AppendQuery(sb, "requireSpecialties", this.RequireSpecialties.ToString());

            if (this.ExcludeServiceLevels != null)
                this.AppendQuery(sb, "excludeServiceLevels", this.ExcludeServiceLevels.ToString());

            if (this.RequireServiceLevels != null)
                this.AppendQuery(sb, "requireServiceLevels", this.RequireServiceLevels.ToString());

            if (this.ExcludeInactive)
                this.AppendQuery(sb, "excludeInactive", "true");

            // The date is taken from the DateTime part of the value, so its offset is dropped, and
            // it is formatted as a short date in the current culture.
            if (this.LastModifiedDate != null)
                this.AppendQuery(sb, "lastModifiedDate", this.LastModifiedDate.Value.DateTime.ToShortDateString());

            // The paging pairs are always added last, so the path prefix is always present.
            this.AppendQuery(sb, "pageSize", this.PageSize.ToString());

            this.AppendQuery(sb, "startIndex", this.StartIndex.ToString());

            return sb.ToString();
        }
    }
}
