/*
 * Plain data holder pairing an email address, access code and client id with statement and
 * patient-marketing opt-out flags.
 */
namespace cyviRix.FrameworkBO.Util.Email
{
    public class EmailOptOutInfo
    {
        public string AccessCode { get; set; }
        public string ClientId { get; set; }
        public string EmailAddress { get; set; }
        public bool IsOptOutStatement { get; set; }
        public bool IsOptOutPatientMarketing { get; set; }
    }
}
