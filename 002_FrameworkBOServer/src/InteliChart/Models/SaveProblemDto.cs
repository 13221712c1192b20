/*
 * Problem list payload. Codes and dates are strings, and the onset age is also text.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveProblemDto : VendorIdBase
    {
        public string VendorPersonId;
        public string VendorPracticeId;
        public string VendorProviderId;

        public string VendorProblemId;
        public string SNOMEDProblemStatusTypeCtCode;
        public string VendorEncounterId;
        public string FromChargePrimaryDxDescription;
        public string PrimaryDxCode;

        public string PrimaryDxSnomed;
        public string AgeAtOnset;
        public string ObservationValueCodeSystem;
        public string EndDate;
        public string ReportedDate;

        public string VendorModifyDate;
        public bool IsDeleted;              // note that this is not nullable
        /// <summary>
        /// Plain int, so it is sent as 0 when not set.
        /// </summary>
        public int ProblemStatus;
    }
}
