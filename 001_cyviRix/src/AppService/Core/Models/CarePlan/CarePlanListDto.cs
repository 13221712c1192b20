/*
 * Wraps the list of care plan summary items.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.CarePlan
{
    public class CarePlanListDto
    {
        public List<CarePlanListItemDto> CarePlans { get; set; }
    }
}
