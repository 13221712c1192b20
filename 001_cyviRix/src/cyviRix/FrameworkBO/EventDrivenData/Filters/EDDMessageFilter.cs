/*
 * Decides whether a changed Message row matches a client's message list criteria. The values class
 * holds the criteria parsed from the filter JSON given to the base column filter. Applies tests
 * one change's columns against them, and NewValues gives a values object stamped with the filter
 * id.
 */
using System;
using System.Collections.Generic;
using FrameworkBO.EventDrivenData;

namespace cyviRix.FrameworkBO.EventDrivenData.Filters
{
    /// <summary>The message list's criteria: type, subtype, urgency, status, patient (person), and whether struck-out messages show.</summary>
    public class EDDMessageFilterValues
    {
        public Guid FilterId { get; set; }
        public Guid UserId { get; set; }
        public bool IncludeStrikeOut { get; set; }
        public List<Guid> MessageType { get; set; } = new List<Guid>();
        public List<Guid> MessageSubType { get; set; } = new List<Guid>();
        public List<Guid> MessageUrgency { get; set; } = new List<Guid>();
        public List<Guid> MessageStatus { get; set; } = new List<Guid>();
        public List<Guid> Person { get; set; } = new List<Guid>();
    }

    /// <summary>Whether a changed Message row falls in a client's message list.</summary>
    public class EDDMessageFilter : EDDColumnFilter<EDDMessageFilterValues>
    {
        public EDDMessageFilter(string filterJSON) : base(filterJSON)
        {
        }

        protected override bool Applies(EDDChangeEventDetails eventDetails, EDDMessageFilterValues values)
        {
            // A struck-out row is rejected unless the criteria include struck-out messages.
            // Otherwise the five uid columns must each pass their list, and evaluation stops at
            // the first that fails.
            return (values.IncludeStrikeOut || !IsTrue(eventDetails, "StrikeOut"))
                && InList(eventDetails, "MessageTypeUid", values.MessageType)
                && InList(eventDetails, "MessageSubTypeUid", values.MessageSubType)
                && InList(eventDetails, "MessageUrgencyUid", values.MessageUrgency)
                && InList(eventDetails, "MessageStatusUid", values.MessageStatus)
                && InList(eventDetails, "PersonUid", values.Person);
        }

        protected override EDDMessageFilterValues NewValues(Guid filterId)
        {
            return new EDDMessageFilterValues { FilterId = filterId };
        }
    }
}
