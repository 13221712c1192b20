/*
 * Wraps a filter list that starts empty instead of null.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.SSRS
{
    public class ReportFiltersListDto
    {
        public List<ReportFilterDto> Filters { get; set; } = new List<ReportFilterDto>();
    }
}
