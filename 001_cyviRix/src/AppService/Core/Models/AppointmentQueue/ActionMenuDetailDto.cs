using System;
using System.Collections.Generic;

namespace AppService.Core.Models.AppointmentQueue
{
    public class ActionMenuDetailDto
    {
        public string ActionName { get; set; }
        public string Event { get; set; }
        public object Filters { get; set; }
        public bool IsEvent { get; set; }
        public bool IsOpenLocally { get; set; }
        public string MenuText { get; set; }
        public string Name { get; set; }
        public List<string> Parameters { get; set; }
        public List<string> SecurityIds { get; set; }
        public List<Guid> SelectorIds { get; set; }
        public bool ShowDividerAfter { get; set; }
        public bool ShowDividerBefore { get; set; }
    }
}
