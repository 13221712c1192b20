/*
 * A header with three string fields, txId, relatesToTxId and sentTime; none are parsed here.
 */
namespace AppService.Core.Models.RXDisposition
{
    public class RxDispositionHeaderDTO
    {
        public string relatesToTxId { get; set; }
        public string sentTime { get; set; }
        public string txId { get; set; }
    }
}
