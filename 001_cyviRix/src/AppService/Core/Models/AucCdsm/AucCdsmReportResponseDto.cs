/*
 * Report reply carrying customer, session and visit procedure ids with the action details.
 */
namespace AppService.Core.Models.AucCdsm
{
    public class AucCdsmReportResponseDto
    {
        public AucCdsmActionDetails ActionDetails { get; set; }
        public string CustomerUUId { get; set; }
        public string SessionUUId { get; set; }
        public string VisitProcedureId { get; set; }
    }
}
