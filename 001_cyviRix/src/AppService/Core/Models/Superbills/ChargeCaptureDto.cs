namespace AppService.Core.Models.Superbills
{
    public class ChargeCaptureDto
    {
    }
}
