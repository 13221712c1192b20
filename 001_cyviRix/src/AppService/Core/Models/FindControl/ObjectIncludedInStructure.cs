/*
 * Names a business object and a find control, with a flag for using the name in the validation
 * structure.
 */
namespace AppService.Core.Models.FindControl
{
    public class ObjectIncludedInStructure
    {
        public string BusinessObjectName { get; set; }
        public string FindControlId { get; set; }
        public bool UseNameInValidationStructure { get; set; }
    }
}
