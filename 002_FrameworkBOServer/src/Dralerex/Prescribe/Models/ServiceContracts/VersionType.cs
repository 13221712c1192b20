/*
 * Implicit values are All 0 and Script2017 1, so the default is All.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts
{
	public enum VersionType
	{
		All,

		Script2017,
	}
}
