/*
 * Builds a new WebClientConfigData from the configuration service on every call, so each send
 * reads current settings. ConfigLoaded is always set to true here.
 */
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.WebClient;

public class WebClientConfig : IWebClientConfig
{
    private readonly IInteliChartConfigurationService _configurationService;

    public WebClientConfig(IInteliChartConfigurationService configurationService)
    {
        _configurationService = configurationService;
    }

    public WebClientConfigData GetConfigData()
    {
        return new WebClientConfigData
        {
            AuthenticationAddress = _configurationService.GetAuthenticationAddress(),
            BaseUrl = _configurationService.GetBaseURL(),
            DralanoClientId = _configurationService.GetDralanoClientID(),
            ConfigLoaded = true,
            VendorId = _configurationService.GetVendorID()
        };
    }
}
