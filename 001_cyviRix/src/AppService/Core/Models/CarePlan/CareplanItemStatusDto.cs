using System;

namespace AppService.Core.Models.CarePlan
{
    public class CareplanItemStatusDto
    {
        public Guid StatusId { get; set; }
    }
}
