namespace AppService.Core.Models.Patients
{
    public class PatientHeaderPharmacyDto
    {
    }
}
