/*
 * Plain data carriers for activity records. ActivityDto pairs a list of ActivityDetailDto entries
 * with a LastAnchor value, and each detail has its own AnchorPosition, an optional timestamp and a
 * key/value map of extra details.
 */
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Util
{
	public class ActivityDetailDto
	{
		public long AnchorPosition { get; set; }
		public string ActivityType { get; set; }
		public DateTime? ActivityTimestamp { get; set; }
		public string ParticipantReferenceId { get; set; }
		public string EncounterReferenceId { get; set; }
		public Dictionary<string, string> AdditionalDetails { get; set; } = new Dictionary<string, string>();
	}

	public class ActivityDto
    {
        public long LastAnchor;
        public IEnumerable<ActivityDetailDto> ActivityList = new List<ActivityDetailDto>();
    }
}
