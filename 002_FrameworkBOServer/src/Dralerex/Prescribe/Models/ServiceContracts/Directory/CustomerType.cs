namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
	/// <summary>
	/// The CustomerType enum.
	/// </summary>
	public enum CustomerType
	{
		/// <summary>
		/// Values are explicit and out of order; SolutionSeriesPlus is 2. Zero matches no member.
		/// </summary>
		SolutionSeries = 1,

		PracticePartner = 3,
		Medisoft = 4,
		Lytec = 5,
		Dralano = 6,
		SolutionSeriesPlus = 2,
	}
}
