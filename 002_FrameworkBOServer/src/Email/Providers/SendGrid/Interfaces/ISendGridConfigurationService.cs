/*
 * Exposes read-only SendGrid settings, including the API key, plus GetIsSetup to check whether
 * configuration is complete.
 */
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Interfaces
{
    public interface ISendGridConfigurationService
    {
        string DralanoVaultSyncUrl { get; }
        string NorsaviaClientId { get; }
        string NorsaviaDownloadProcessorAqn { get;}
        string ApiKey { get; }
        bool GetIsSetup();
    }
}
