namespace AppService.Core.Models.FND
{
    public class IplLapsed
    {
        public ActiveProblem.ActiveProblemItemDto ActiveProblemItem { get; set; }
        public string Code { get; set; }
    }
}
