/*
 * Medication category list entry: Guid, external ID, name, notes and an integer DisplayOrder.
 */
namespace AppService.Core.Models.Medication
{
    public class MedicationCategoryDto
    {
        public int DisplayOrder { get; set; }
        public string ExternalID { get; set; }
        public System.Guid Id { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
    }
}
