using System;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Models;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// One row per provider and service site pair. The same provider appears once for each site
    /// linked to them.
    /// </summary>
    public class Provider_ListServiceSite_OutOfDate_DTO
    {
        public Guid PersonUid { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ProviderExternalID { get; set; }
        /// <summary>
        /// Service Site Uid is required because a provider can have multiple associations
        /// with Service Sites and the service site combined with provider is the unique constraint
        /// on the provider array for RC Service Site
        /// </summary>
        public string ServiceSiteName { get; set; }
        public string ServiceSiteExternalID { get; set; }
        public Guid ServiceSiteUid { get; set; }
        /// <summary>
        /// A change to the person, the provider or the service site makes the pair out of date.
        /// </summary>
        public DateTime PersonLastModifiedDate { get; set; }
        public DateTime ProviderLastModifiedDate { get; set; }
        public DateTime ServiceSiteLastModifiedDate { get; set; }
    }
}
