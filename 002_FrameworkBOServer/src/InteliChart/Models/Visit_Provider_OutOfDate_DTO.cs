/*
 * A flat row for one provider's role on a visit. It links visit, service site, patient and
 * provider, and adds a function code and visit and provider modification dates. The region carries
 * the IHaveAPatient name, but this class implements no interface.
 */
using System;
using AppService.Core;
using FrameworkBO.Server.InteliChart.Infrastructure;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Visit_Provider_OutOfDate_DTO
    {
        public Guid VisitUid { get; set; }

        public Guid ServiceSiteUid { get; set; }
        public string ServiceSiteName { get; set; }
        /// <summary>
        /// Held as a string, while the other ids here are Guid values.
        /// </summary>
        public string VendorEncounterCareTeamId { get; set; }
        public DateTime EncounterDate { get; set; }

        #region IHaveAPatient

        public Guid PersonUid { get; set; }
        public bool PatientInactive { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }

        #endregion

        public Guid ProviderUid { get; set; }
        public string ProviderFirstName { get; set; }
        public string ProviderLastName { get; set; }
        
        public string FunctionCode { get; set; }
        public DateTime VisitLastModifiedDate { get; set; }
        /// <summary>
        /// The only nullable stamp here: null when no modifying user is known. The dates read
        /// DateTime.MinValue when unset.
        /// </summary>
        public Guid? VisitLastModifiedByUid { get; set; }
        public DateTime ProviderLastModifiedDate { get; set; }
        public DateTime ProviderPersonLastModifiedDate { get; set; }
    }
}
