/*
 * Ten statuses with explicit values 0 through 9, so default(DrFirstPrescriberStatus) is
 * NOTENROLLED.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
	public enum DrFirstPrescriberStatus
	{
		NOTENROLLED = 0,
		INVITED = 1,
		INVITEFAILED = 2,
		INVITEPENDING = 3,
		IDPFAILED = 4,
		IDPVERIFIED = 5,
		TOKENBOUND = 6,
		ENROLLED = 7,
		NPINOTFOUND = 8,
		DISABLED = 9,
	}
}
