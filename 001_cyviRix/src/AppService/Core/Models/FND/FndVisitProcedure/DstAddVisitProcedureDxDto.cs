using System;

namespace AppService.Core.Models.FND.FndVisitProcedure
{
    public class DstAddVisitProcedureDxDto
    {
        public object Dx { get; set; }
        public AppService.Core.Models.FND.DST.OrderServiceDetailDto OrderServiceDetail { get; set; }
        public Guid VisitId { get; set; }
    }
}
