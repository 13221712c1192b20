/*
 * A response carrying a StatusEnum value alongside a raw statusCode string.
 */
using AppService.Core.Models.Surescripts;

namespace AppService.Core.Models.RXDisposition
{
    public class RxDispositionResponseDto
    {
        public StatusEnum Status { get; set; }
        public string statusCode { get; set; }
    }
}
