namespace AppService.Core.Models.FacilityPortal
{
    public class FpMessagesCountsResultDto
    {
    }
}
