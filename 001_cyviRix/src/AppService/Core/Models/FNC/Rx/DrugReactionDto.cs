namespace AppService.Core.Models.FNC.Rx
{
    public class DrugReactionDto
    {
        public string AnswerId { get; set; }
        public string Name { get; set; }
    }
}
