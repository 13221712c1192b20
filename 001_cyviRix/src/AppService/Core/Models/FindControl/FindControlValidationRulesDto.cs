/*
 * Validation rules for one column; the nullable members stay null when no limit or requirement is
 * given, which differs from 0 or false, while IsUnique has no unset state.
 */
namespace AppService.Core.Models.FindControl
{
    public class FindControlValidationRulesDto
    {
        public string ColumnName { get; set; }
        public bool? IsRequired { get; set; }
        public bool IsUnique { get; set; }
        public int? Max { get; set; }
        public int? MaxLength { get; set; }
        public int? Min { get; set; }
        public int? MinLength { get; set; }
        public string RegExp { get; set; }
    }
}
