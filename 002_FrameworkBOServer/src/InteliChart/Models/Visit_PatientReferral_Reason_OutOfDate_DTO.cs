/*
 * A flat row for one referral reason on a visit, with its modify date and last successful
 * transmission time.
 */
using System;
using AppService.Core;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Visit_PatientReferral_Reason_OutOfDate_DTO
    {
        public Guid VendorEncounterId { get; set; }
        public Guid VendorEncounterReferralReasonId { get; set; }
        public DateTime VendorModifyDate { get; set; }
        public string Reason { get; set; }
        /// <summary>
        /// Non-nullable, so a never-sent reason reads as DateTime.MinValue.
        /// </summary>
        public DateTime LastSuccessfulTransmissionDateUTC { get; set; }
    }
}
