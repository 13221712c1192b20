using System;

namespace AppService.Core.Models.CarePlan
{
    public class SearchResultObservationDto
    {
        public Guid? ObservationItemUid { get; set; }
    }
}
