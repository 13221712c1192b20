/*
 * Bundles a visit id with a procedure's OrderServiceDetailDto, a DxDto, and an ImoDiagnosisDto
 * held as PrimaryDiagnosis, for one add request.
 */
using System;
using AppService.Core.Models.FND.DST;
using AppService.Core.Models.IMO.ImoProblem.Results;

using cyviRix.Prm.BusinessObject;

namespace AppService.Core.Models.FND.FndVisitProcedure
{
    public class DstAddVisitProcedureDxDto
    {
        public DxDto Dx { get; set; }
        public OrderServiceDetailDto OrderServiceDetail { get; set; }
        public ImoTermDto.ImoDiagnosisDto PrimaryDiagnosis { get; set; }
        public Guid VisitId { get; set; }
    }
}
