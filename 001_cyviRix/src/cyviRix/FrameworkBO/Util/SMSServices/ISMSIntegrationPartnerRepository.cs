/*
 * Read-only SMS partner settings: account id, phone number and short code.
 */
namespace cyviRix.FrameworkBO.Util.SMSServices
{
	public interface ISMSIntegrationPartnerRepository
	{
		string AccountID { get; }
		string PhoneNumber { get; }
		string ShortCode { get; }
	}
}
