namespace AppService.Core.Models.FND.ActiveProblem
{
    public class ActiveProblemDeleteItemDto
    {
        public object Pk { get; set; }
        public object ReasonForDelete { get; set; }
    }
}
