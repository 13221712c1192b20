/*
 * Adds pharmacy directory filters to SearchRequest. AreaCodes, Zip, Ncpdpids and Npis are arrays,
 * so one request can carry many values for each of them.
 */
using System;

namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
    /// <summary>
    /// NameSearchType left at Undefined, and null lists, leave their filters out of the query.
    /// </summary>
    public class SurescriptsPharmaciesSearchRequest : SearchRequest
    {
        public string Name { get; set; }
        public NameSearchType NameSearchType { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
        public string[] AreaCodes { get; set; }
        public string Fax { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string[] Zip { get; set; }
        public string CrossStreet { get; set; }
        /// <summary>
        /// Plain bool, so it is false unless set and, unlike the nullable filters, has no unset
        /// state; ExcludeInactive below works the same way.
        /// </summary>
        public bool SortDescending { get; set; }
        public string[] Ncpdpids { get; set; }
        public string[] Npis { get; set; }
        public SpecialtyType? ExcludeSpecialties { get; set; }
        public SpecialtyType? RequireSpecialties { get; set; }
        public ServiceLevel? ExcludeServiceLevels { get; set; }
        public ServiceLevel? RequireServiceLevels { get; set; }
        public bool ExcludeInactive { get; set; }
        /// <summary>
        /// A DateTimeOffset here, while the organization and prescriber requests use DateTime for
        /// the same filter.
        /// </summary>
        public DateTimeOffset? LastModifiedDate { get; set; }
    }
}
