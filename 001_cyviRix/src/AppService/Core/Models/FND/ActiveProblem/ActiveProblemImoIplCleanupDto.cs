/*
 * One cleanup decision for a problem list item, by key: independent flags for delete, duplicate,
 * lapsed and resolved-inactive, a delete reason, and the resolved time frame.
 */
using System;
using AppService.Core.Models.Common;

namespace AppService.Core.Models.FND.ActiveProblem
{
    public class ActiveProblemImoIplCleanupDto
    {
        public bool DeleteItem { get; set; }
        public bool DuplicateItem { get; set; }
        public bool LapsedItem { get; set; }
        public Guid Pk { get; set; }
        public string ReasonForDelete { get; set; }
        public bool ResolvedInactiveItem { get; set; }
        public TimeFrameTypeDto ResolvedTimeFrame { get; set; }
    }
}
