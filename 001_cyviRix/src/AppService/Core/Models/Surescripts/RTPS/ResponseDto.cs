using AppService.Core.Models.RXDisposition;

namespace AppService.Core.Models.Surescripts.RTPS
{
    /// <summary>
    /// Copay-offer reply: the status, the hub's copay assistance answer and how it was transmitted.
    /// </summary>
    public class ResponseDto
    {
        public StatusEnum Status { get; set; }

        public string ResponseID { get; set; }

        public CopayAssistance copayAssistance { get; set; }

        public TransmitStatusDto TransmitStatus { get; set; }
    }
}
