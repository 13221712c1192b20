namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
	/// <summary>
	/// Used as a parameter in the PrescriberGrant.
	/// </summary>
	public enum PhoneType
	{
		/// <summary>
		/// Landline Number
		/// </summary>
		Telephone = 1,

		/// <summary>
		/// Fax Number
		/// </summary>
		Fax = 2,

		/// <summary>
		/// Work Number
		/// </summary>
		Work = 3,

		/// <summary>
		/// Cellular Phone
		/// </summary>
		Cellular = 4,

		/// <summary>
		/// Beeper
		/// </summary>
		Beeper = 5,

		/// <summary>
		/// Home Number
		/// </summary>
		Home = 6,

		/// <summary>
		/// Night Number
		/// </summary>
		Night = 7,
	}
}
