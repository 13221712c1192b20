/*
 * Counts the open messages of one sub type per urgency; the nested list starts empty so rows can
 * be added directly.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FacilityPortal
{
    /// <summary>The open facility-portal messages of one sub type, counted by urgency.</summary>
    public class FpMessagesCountsResultDto
    {
        public Guid MessageSubTypeId { get; set; }
        public string MessageSubTypeName { get; set; }
        public List<FpUrgencyCountDto> UrgencyCounts { get; set; } = new List<FpUrgencyCountDto>();
        /// <summary>
        /// Total is set on its own, and nothing here makes it equal the sum of the UrgencyCounts
        /// entries.
        /// </summary>
        public int Total { get; set; }

        public class FpUrgencyCountDto
        {
            public Guid UrgencyId { get; set; }
            public string UrgencyName { get; set; }
            /// <summary>
            /// The urgency's display colour, held as a string.
            /// </summary>
            public string HtmlColor { get; set; }
            public int Count { get; set; }
        }
    }
}
