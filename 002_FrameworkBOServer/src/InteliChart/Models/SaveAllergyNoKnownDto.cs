/*
 * A "no known allergies" record to be saved, built on VendorIdBase. It holds vendor ids, a
 * reported date and a modify date as strings.
 */
using FrameworkBO.Server.InteliChart.Models;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveAllergyNoKnownDto : VendorIdBase
    {
        public string VendorAllergyId;
        /// <summary>
        /// RCopia 0 = PatientReported, 1 = Chart, 2 = Verified
        /// </summary>
        public int? NoKnownAllergySourceType;
        public string ReportedDate;
        public string VendorPersonId;
        public string VendorPracticeId;
        public string VendorProviderId;
        public string VendorEncounterId;
        public string VendorModifyDate;
    }
}
