/*
 * Session identifiers for a reports request; CdsmReportMapper copies them onto the Persivia
 * request.
 */
namespace cyviRix.FrameworkBO.Services.Cdsm.Models
{
    public class CdsmGetReportsRequest
    {
        public string CustomerUuId { get; set; }
        public string SessionUuId { get; set; }
    }
}
