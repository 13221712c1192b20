/*
 * Result of saving diagnoses: the saved DxDto list, a new active-problem item, and whether drug
 * screening should run.
 */
using System.Collections.Generic;
using AppService.Core.Models.FND.ActiveProblem;

using cyviRix.Prm.BusinessObject;

namespace AppService.Core.Models.FNC
{
    public class SaveDiagnosesResultDto
    {
        public ActiveProblemItemDto NewProblemItem { get; set; }
        public bool ShouldRunDrugScreening { get; set; }
        public List<DxDto> dxs { get; set; }
    }
}
