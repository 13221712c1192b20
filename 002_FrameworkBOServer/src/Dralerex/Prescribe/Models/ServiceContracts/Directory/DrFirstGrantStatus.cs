namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
	/// <summary>
	/// Used as a parameter in the PrescriberGrant.
	/// </summary>
	public enum DrFirstGrantStatus
	{
		/// <summary>
		/// The prescriber is active
		/// </summary>
		ACTIVE,

		/// <summary>
		/// The prescriber is inactive
		/// </summary>
		INACTIVE
	}
}
