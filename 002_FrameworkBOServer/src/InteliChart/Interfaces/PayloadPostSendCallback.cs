/*
 * Delegate type for the optional callback of IPayloadBaseService.ProcessPayloadContexts; it
 * receives one PayloadContext.
 */
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public delegate void PayloadPostSendCallback(PayloadContext context);
}
