/*
 * Asks to open the UI for one visit procedure id.
 */
namespace AppService.Core.Models.AucCdsm
{
    public class AucCdsmOpenUiRequestDto
    {
        public string VisitProcedureId { get; set; }
    }
}
