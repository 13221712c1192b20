using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// Asks the telehealth service for its usage records; null dates leave the period to the service.
    /// </summary>
    public class UsageRequestDto
    {
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public List<string> Categories { get; set; }
    }
}
