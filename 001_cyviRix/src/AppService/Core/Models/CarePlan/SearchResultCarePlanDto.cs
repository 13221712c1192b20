/*
 * Search result listing matching goals.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.CarePlan
{
    public class SearchResultCarePlanDto
    {
        public List<SearchResultGoalDto> Goals { get; set; }
    }
}
