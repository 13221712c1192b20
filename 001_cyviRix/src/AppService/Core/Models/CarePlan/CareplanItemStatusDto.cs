/*
 * A status choice: display name and its Guid.
 */
using System;

namespace AppService.Core.Models.CarePlan
{
    public class CareplanItemStatusDto
    {
        public string Name { get; set; }
        public Guid StatusId { get; set; }
    }
}
