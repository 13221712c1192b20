namespace AppService.Core.Models.RXDisposition
{
    public class CopayAssistance
    {
        public object responseMessageBrief { get; set; }
    }
}
