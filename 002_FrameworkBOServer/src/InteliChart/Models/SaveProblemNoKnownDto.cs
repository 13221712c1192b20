/*
 * A "no known problems" record to be saved, built on VendorIdBase. It holds vendor ids and the
 * reported and modify dates as strings.
 */
using FrameworkBO.Server.InteliChart.Models;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveProblemNoKnownDto : VendorIdBase
    {
        public string VendorProblemId;
        public string ReportedDate;
        public string VendorPersonId;
        public string VendorPracticeId;
        public string VendorProviderId;
        public string VendorEncounterId;
        public string VendorModifyDate;
    }
}
