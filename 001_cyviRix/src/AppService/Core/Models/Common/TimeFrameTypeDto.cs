/*
 * Carries one time-frame answer with its date and value kept as text, keyed by a Guid.
 */
using System;

namespace AppService.Core.Models.Common
{
    public class TimeFrameTypeDto
    {
        public string Answer { get; set; }
        public string Date { get; set; }
        public Guid Id { get; set; }
        public string Value { get; set; }
    }
}
