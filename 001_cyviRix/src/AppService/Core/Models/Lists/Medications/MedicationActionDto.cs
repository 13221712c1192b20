namespace AppService.Core.Models.Lists.Medications
{
    public class MedicationActionDto
    {
        public int DisplayOrder { get; set; }
        public string ExternalID { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
    }
}
