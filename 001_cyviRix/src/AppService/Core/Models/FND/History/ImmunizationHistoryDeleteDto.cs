/*
 * Request to delete one immunization history record, giving a reason plus override and
 * printed-in-last-24-hours flags.
 */
using System;

namespace AppService.Core.Models.FND.History
{
    public class ImmunizationHistoryDeleteDto
    {
        public Guid ImmunizationHistoryId { get; set; }
        public bool OverrideRemoval { get; set; }
        public bool PrintedInLast24Hours { get; set; }
        public string Reason { get; set; }
    }
}
