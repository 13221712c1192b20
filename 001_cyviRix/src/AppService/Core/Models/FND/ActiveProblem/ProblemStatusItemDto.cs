namespace AppService.Core.Models.FND.ActiveProblem
{
    public class ProblemStatusItemDto
    {
    }
}
