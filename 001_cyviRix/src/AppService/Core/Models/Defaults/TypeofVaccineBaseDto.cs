namespace AppService.Core.Models.Defaults
{
    public class TypeofVaccineBaseDto
    {
        public string TypeofVaccineId { get; set; }
        public string TypeofVaccineName { get; set; }
    }
}
