/*
 * Holds a list of per-column validation rules for a find control.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.FindControl
{
    public class FindControlValidationConfigDto
    {
        public IList<FindControlValidationRulesDto> ColumnsValidation { get; set; }
    }
}
