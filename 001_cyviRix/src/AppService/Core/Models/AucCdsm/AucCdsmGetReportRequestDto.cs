/*
 * Asks for a report by customer, session and visit procedure ids.
 */
namespace AppService.Core.Models.AucCdsm
{
    public class AucCdsmGetReportRequestDto
    {
        public string CustomerUUId { get; set; }
        public string SessionUUId { get; set; }
        public string VisitProcedureId { get; set; }
    }
}
