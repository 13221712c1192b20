namespace AppService.Core.Models.Medication
{
    public class DrugPatientConsentQueryDto
    {
        public string DrugName { get; set; }
    }
}
