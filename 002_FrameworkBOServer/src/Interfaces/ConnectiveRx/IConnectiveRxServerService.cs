using AppService.Core.Models.HomeDashboard;
using AppService.Frameworks.Validation;

namespace FrameworkBO.Server.Interfaces
{
    /// <summary>
    /// Sponsored login content for the current user's provider, from the ConnectiveRx service.
    /// </summary>
    public interface IConnectiveRxServerService
    {
        bool GetLoginContentDisplayDisable();
        CommandResult<CollectiveRxLoginDto> GetConnectiveRxLoginContent();
        string ParseResponseXml(string responseXml);
    }
}
