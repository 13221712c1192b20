/*
 * A flat row of provider identity and DEA number, with person, provider and claim-format-value
 * last-modified dates.
 */
using System;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Models;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Provider_PracticeSettings_OutOfDate_DTO
    {
        public Guid PersonUid { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ExternalID { get; set; }
        public string DEA { get; set; }
        /// <summary>
        /// Non-nullable dates: a missing source row reads as DateTime.MinValue.
        /// </summary>
        public DateTime PersonLastModifiedDate { get; set; }
        public DateTime ProviderLastModifiedDate { get; set; }
        public DateTime ClaimFormatValueLastModifiedDate { get; set; }
    }
}
