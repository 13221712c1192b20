/*
 * Unit of measure entry: Guid, Code, NCtlCode, name, notes, and patient instruction and
 * prescription text strings.
 */
namespace AppService.Core.Models.Lists
{
    public class UnitOfMeasureDto
    {
        public string Code { get; set; }
        public System.Guid Id { get; set; }
        public string NCtlCode { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public string PatientInstructions { get; set; }
        public string PrescriptionText { get; set; }
    }
}
