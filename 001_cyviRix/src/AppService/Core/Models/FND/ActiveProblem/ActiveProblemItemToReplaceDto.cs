/*
 * Pairs a patient problem to resolve with the visit procedure diagnosis that replaces it.
 */
using AppService.Core.Models.FND.FndVisitProcedure;
using AppService.Core.Models.JalvoTec;

namespace AppService.Core.Models.FND.ActiveProblem
{
    public class ActiveProblemItemToReplaceDto
    {
        public JalvoTecPatientProblemHxDto ProblemToResolve { get; set; }
        public DstAddVisitProcedureDxDto ReplacementDx { get; set; }
    }
}
