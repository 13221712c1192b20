/*
 * Describes one action menu entry: its name, text and event, divider placement, local opening,
 * tied security and selector ids, a parameter map and per-filter show/hide rules.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.AppointmentQueue
{
    public class ActionMenuDetailDto
    {
        public string ActionName { get; set; }
        public string Event { get; set; }
        /// <summary>
        /// Show/hide rule per filter, keyed by a group type's number or by an ActionMenuFilterType.
        /// </summary>
        public Dictionary<object, ActionMenuFilterShowHideTypes> Filters { get; set; } = new Dictionary<object, ActionMenuFilterShowHideTypes>();
        public bool IsEvent { get; set; }
        public bool IsOpenLocally { get; set; }
        public string MenuText { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Starts empty so entries can be added without a null check.
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// Unlike the two dictionaries, SecurityIds and SelectorIds start null.
        /// </summary>
        public List<string> SecurityIds { get; set; }
        public List<Guid> SelectorIds { get; set; }
        public bool ShowDividerAfter { get; set; }
        public bool ShowDividerBefore { get; set; }
    }
}
