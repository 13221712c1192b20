namespace AppService.Core.Models.Patients.Results
{
    public class VitalMinMax
    {
    }
}
