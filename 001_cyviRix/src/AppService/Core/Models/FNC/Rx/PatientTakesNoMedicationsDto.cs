/*
 * Holds the patient's no-medications answer and whether it may be changed.
 */
namespace AppService.Core.Models.FNC.Rx
{
    public class PatientTakesNoMedicationsDto
    {
        public bool CanChange { get; set; }
        public string Value { get; set; }
    }
}
