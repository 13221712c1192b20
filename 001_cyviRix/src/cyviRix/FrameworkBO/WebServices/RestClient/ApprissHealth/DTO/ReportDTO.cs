/*
 * Holds a report's body text and its ReportID, both as strings.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth.DTO
{
    public class ReportDTO
    {
        public string Body { get; set; }
        public string ReportID { get; set; }
    }
}
