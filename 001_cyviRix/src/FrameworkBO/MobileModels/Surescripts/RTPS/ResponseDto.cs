namespace AppService.Core.Models.Surescripts.RTPS
{
    /// <summary>The real-time prescription savings reply: its status, the transaction it approved, the copay assistance offered and how the request went.</summary>
    public class ResponseDto
    {
        public StatusEnum Status { get; set; }

        public string ResponseID { get; set; }

        public AppService.Core.Models.RXDisposition.CopayAssistance copayAssistance { get; set; }

        public TransmitStatusDto TransmitStatus { get; set; }
    }
}
