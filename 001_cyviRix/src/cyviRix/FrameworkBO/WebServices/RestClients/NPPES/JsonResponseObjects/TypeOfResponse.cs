/*
 * Response kind: Provider is 0 and Organization is 1.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.NPPES.JsonResponseObjects
{
	public enum TypeOfResponse
	{
		Provider,
		Organization
	}
}
