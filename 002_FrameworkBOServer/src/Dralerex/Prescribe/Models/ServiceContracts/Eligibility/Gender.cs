/*
 * Male is 1 and Female 2, the reverse of MedHistory.Gender, and zero names none.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts.Eligibility
{
	public enum Gender
	{
		Male = 1,

		Female = 2,

		Unknown = 3,
	}
}
