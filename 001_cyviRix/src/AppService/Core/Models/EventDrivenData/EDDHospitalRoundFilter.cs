namespace AppService.Core.Models.EventDrivenData
{
    public class EDDHospitalRoundFilter
    {
    }
}
