using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Util.SMSServices
{
	public interface ISMSConfigurationService
	{
		/// <summary>
		/// The client id used for Norsavia.
		/// </summary>
		string NorsaviaClientId { get; }
		string ApiKey { get; }
		bool IsSMSServiceLicensed();
		string AccountID { get; }
		/// <summary>
		/// Returns the customer number used for registration.
		/// </summary>
		string RegistrationCustomerNumber();
		/// <summary>
		/// The integration engine's address for Twilio's calls; null when none is configured.
		/// </summary>
		string DralanoVaultSyncUrl { get; }
	}
}
