using System;
using AppService.Core.Models.Lists;

namespace AppService.Core.Models.FND.FndVisitProcedure
{
    public class DstAddVisitProcedureDxDto
    {
        public DxDto Dx { get; set; }
        public AppService.Core.Models.FND.DST.OrderServiceDetailDto OrderServiceDetail { get; set; }
        public ChargeTicketDiagnosisGroupDto PrimaryDiagnosis { get; set; }
        public Guid VisitId { get; set; }
    }
}
