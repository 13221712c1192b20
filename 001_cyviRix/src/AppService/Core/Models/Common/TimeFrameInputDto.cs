using System;

namespace AppService.Core.Models.Common
{
    public class TimeFrameInputDto
    {
        public DateTime? BirthDate { get; set; }
        public DateTime? DeathDate { get; set; }
        public DateTime? EventDate { get; set; }
        public Guid Id { get; set; }
        public string Value { get; set; }
    }
}
