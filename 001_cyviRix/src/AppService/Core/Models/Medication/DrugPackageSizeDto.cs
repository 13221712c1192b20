/*
 * Package size: dosage quantity and unit ID strings, package and Rx quantities typed object, and
 * the Rx unit ID.
 */
namespace AppService.Core.Models.Medication
{
    public class DrugPackageSizeDto
    {
        public string DosageQuantity { get; set; }
        public string DosageUnitOfMeasureId { get; set; }
        public object PackageQuantity { get; set; }
        public object RxQuantity { get; set; }
        public string RxUnitOfMeasureId { get; set; }
    }
}
