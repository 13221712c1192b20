/*
 * Reports the outcome of processing a behavior configuration: the behavior's Guid and name, a
 * success flag and any validation error messages.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FindControl
{
    public class FindControlBehaviorConfigResultDto
    {
        public Guid FindControlBehaviorUid { get; set; }
        public bool IsSuccessful { get; set; }
        public string Name { get; set; }
        public List<string> ValidationErrors { get; set; }
    }
}
