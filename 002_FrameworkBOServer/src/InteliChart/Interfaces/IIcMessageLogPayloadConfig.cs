/*
 * Supplies the message log payload configuration as a MessageLogPayloadConfigDto.
 */
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IIcMessageLogPayloadConfig
    {
        MessageLogPayloadConfigDto GetConfigData();
    }
}
