namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
	/// <summary>
	/// Used to define searching for a prescriber by name criteria.
	/// </summary>
	public enum NameSearchType
	{
		/// <summary>
		/// No name search type given; requests leave it out.
		/// </summary>
		Undefined,

		/// <summary>
		/// Search for names that contain matching criteria.
		/// </summary>
		Contains,

		/// <summary>
		/// Search for names that begin with the matching criteria.
		/// </summary>
		BeginsWith,
	}
}
