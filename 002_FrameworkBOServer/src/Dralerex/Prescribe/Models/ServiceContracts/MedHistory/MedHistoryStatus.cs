namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
	/// <summary>
	/// InProgress is 0, so an unset status reads as in progress; Complete is 1 and Error is 2 by
	/// position.
	/// </summary>
	public enum MedHistoryStatus
	{
		/// <summary>
		/// MedHistory request is being processed.
		/// </summary>
		InProgress = 0,

		/// <summary>
		/// MedHistory request is complete.
		/// </summary>
		Complete,

		/// <summary>
		/// MedHistory request completed with error.
		/// </summary>
		Error,
	}
}
