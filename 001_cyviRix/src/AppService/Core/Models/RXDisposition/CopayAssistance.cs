namespace AppService.Core.Models.RXDisposition
{
    /// <summary>The savings partner's copay assistance reply: its header (the transaction id) and, on failure, the short message.</summary>
    public class CopayAssistance
    {
        public RxDispositionHeaderDTO header { get; set; }
        public string responseMessageBrief { get; set; }
    }
}
