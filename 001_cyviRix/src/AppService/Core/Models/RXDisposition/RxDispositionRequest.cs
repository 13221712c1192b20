/*
 * A request body that pairs a disposition string and prescribedNDC with an RxDispositionHeaderDTO
 * header.
 */
namespace AppService.Core.Models.RXDisposition
{
    public class RxDispositionRequest
    {
        public string disposition { get; set; }
        public RxDispositionHeaderDTO header { get; set; }
        public string prescribedNDC { get; set; }
    }
}
