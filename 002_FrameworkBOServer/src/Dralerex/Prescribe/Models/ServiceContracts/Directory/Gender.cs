/*
 * Values run 0 to 2, so an unset field defaults to M.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
	public enum Gender
	{
		M = 0,
		F = 1,
		U = 2,
	}
}
