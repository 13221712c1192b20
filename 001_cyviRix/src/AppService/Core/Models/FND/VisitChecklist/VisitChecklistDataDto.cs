using System;
using AppService.Core.Models.FindControl;

namespace AppService.Core.Models.FND.VisitChecklist
{
    public class VisitChecklistDataDto
    {
        public Guid VisitChecklistDataId { get; set; }
        public FcVisitChecklistDto VisitChecklistItems { get; set; }
        public Guid VisitId { get; set; }
    }
}
