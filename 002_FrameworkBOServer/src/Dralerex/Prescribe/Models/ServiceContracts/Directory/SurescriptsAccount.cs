namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
	/// <summary>
	/// Used to determine formatting of messages and responses depending on context
	/// </summary>
	public enum SurescriptsAccount
	{
		/// <summary>
		/// Messages will be formatted as if being sent/recieved via Dralerex
		/// </summary>
		Dralerex = 1,

		/// <summary>
		/// Messages will be formatted as if being sent/recieved via Dralano's direct Surescripts connection
		/// </summary>
		Dralano = 2,
	}
}
