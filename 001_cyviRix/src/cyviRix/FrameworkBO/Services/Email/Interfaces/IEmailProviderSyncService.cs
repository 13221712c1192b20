/*
 * Syncs the provider's block state, using the given address-to-status map as overrides.
 */
namespace cyviRix.FrameworkBO.Services.Email.Interfaces {
	public interface IEmailProviderSyncService {
		void SyncSendGridProvider(System.Collections.Generic.Dictionary<string, cyviRix.FrameworkBO.Services.Email.EmailBlockStatus> providerBlocksOverride);
	}
}
