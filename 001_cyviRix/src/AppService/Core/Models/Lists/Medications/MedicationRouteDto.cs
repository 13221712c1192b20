namespace AppService.Core.Models.Lists.Medications
{
    public class MedicationRouteDto
    {
        public int DisplayOrder { get; set; }
        public string ExternalID { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public string PatientInstructions { get; set; }
    }
}
