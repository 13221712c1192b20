using System.Collections.Generic;

namespace AppService.Core.Models.FNC
{
    public class SaveDiagnosesResultDto
    {
        public bool ShouldRunDrugScreening { get; set; }
        public List<DxDto> dxs { get; set; }
    }
}
