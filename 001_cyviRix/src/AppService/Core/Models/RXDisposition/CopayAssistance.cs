/*
 * A copay assistance payload: an RTPSHeaderDTO header, an untyped brief response message, and drug
 * and responseNDC strings.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.ConnectiveRxRTPS.DTO;

namespace AppService.Core.Models.RXDisposition
{
    public class CopayAssistance
    {
        public object responseMessageBrief { get; set; }

        public RTPSHeaderDTO header { get; set; }

        public string responseNDC { get; set; }

        public string drug { get; set; }
    }
}
