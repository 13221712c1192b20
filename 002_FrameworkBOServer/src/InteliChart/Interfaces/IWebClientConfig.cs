/*
 * Supplies WebClientConfigData through one parameterless getter.
 */
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IWebClientConfig
    {
        WebClientConfigData GetConfigData();
    }
}
