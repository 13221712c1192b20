/*
 * Implicit values are Payer 0, Pharmacy 1 and Prescriber 2, so order matters.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
	public enum HistorySourceType
	{
		Payer,

		Pharmacy,

		Prescriber,
	}
}
