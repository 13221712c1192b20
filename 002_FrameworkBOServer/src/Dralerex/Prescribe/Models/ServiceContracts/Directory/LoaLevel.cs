/*
 * Explicit values are 2 and 3, and default zero matches no member.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
	public enum LoaLevel
	{
		InfinId = 2,

		EpcsGold = 3,
	}
}
