namespace AppService.Core.Models.RXDisposition
{
    public class RxDispositionResponseDto
    {
        public string Status { get; set; }
        public string statusCode { get; set; }
    }
}
