namespace AppService.Core.Models.FND.History
{
    public class HistoryAnswer
    {
        public string AnswerId { get; set; }
        public string AnswerName { get; set; }
    }
}
