namespace AppService.Core.Models.CarePlan
{
    public class PatientObservationValueDto
    {
    }
}
