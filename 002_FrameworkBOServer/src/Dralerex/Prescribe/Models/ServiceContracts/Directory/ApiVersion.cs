namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
	/// <summary>
	/// v0 is 0 and so the default when no version is set.
	/// </summary>
	public enum ApiVersion : int
	{
		/// <summary>
		/// eRx Delivery Excellence endpoint
		/// </summary>
		v0,

		/// <summary>
		/// Cloud PDE endpoint
		/// </summary>
		v1,
	}
}
