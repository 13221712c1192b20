namespace AppService.Core.Models.FND.ActiveProblem
{
    public class ActiveProblemItemToReplaceDto
    {
        public object ProblemToResolve { get; set; }
        public string ReplacementDx { get; set; }
    }
}
