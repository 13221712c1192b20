using System;

namespace AppService.Core.Models.FND.FndVisitProcedure
{
    public class DstAddVisitProcedureDxDto
    {
        public DxDto Dx { get; set; }
        public AppService.Core.Models.FND.DST.OrderServiceDetailDto OrderServiceDetail { get; set; }
        public AppService.Core.Models.IMO.ImoProblem.Results.ImoTermDto.ImoDiagnosisDto PrimaryDiagnosis { get; set; }
        public Guid VisitId { get; set; }
    }
}
