namespace AppService.Core.Models.Defaults
{
    public class TypeofVaccineBaseDto
    {
    }
}
