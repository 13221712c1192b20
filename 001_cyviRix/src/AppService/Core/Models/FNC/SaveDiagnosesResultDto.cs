using System.Collections.Generic;

namespace AppService.Core.Models.FNC
{
    public class SaveDiagnosesResultDto
    {
        public AppService.Core.Models.FND.ActiveProblem.ActiveProblemItemDto NewProblemItem { get; set; }
        public bool ShouldRunDrugScreening { get; set; }
        public List<DxDto> dxs { get; set; }
    }
}
