/*
 * A flat row of provider identity (names, external id, NPI), with four separate last-modified
 * dates from person, provider, claim-format and user records.
 */
using System;
using FrameworkBO.Server.InteliChart.Models;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Provider_OutOfDate_DTO
    {
        public Guid PersonUid { get; set; }
        public string ExternalID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string NPI { get; set; }
        /// <summary>
        /// All four dates are non-nullable, so a missing related record reads as DateTime.MinValue.
        /// </summary>
        public DateTime PersonLastModifiedDate { get; set; }
        public DateTime ProviderLastModifiedDate { get; set; }
        public DateTime ClaimFormatLastModifiedDate { get; set; }
        public DateTime UserPrmLastModfiedDate { get; set; }
    }
}
