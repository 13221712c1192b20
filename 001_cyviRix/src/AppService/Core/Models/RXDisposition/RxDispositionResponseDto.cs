namespace AppService.Core.Models.RXDisposition
{
    public class RxDispositionResponseDto
    {
        public AppService.Core.Models.Surescripts.StatusEnum Status { get; set; }
        public string statusCode { get; set; }
    }
}
