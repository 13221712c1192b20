namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
	/// <summary>
	/// A value that represents the code of Drug Enforcement Administration (DEA) Schedule.
	/// </summary>
	public enum DeaClassCode
	{
		/// <summary>
		/// Used to describe controlled substance schedule 0 or unscheduled drugs
		/// </summary>
		Unscheduled = 0,

		/// <summary>
		/// Used to describe controlled substance schedule 1
		/// </summary>
		Schedule1 = 1,

		/// <summary>
		/// Used to describe controlled substance schedule 2
		/// </summary>
		Schedule2 = 2,

		/// <summary>
		/// Used to describe controlled substance schedule 3
		/// </summary>
		Schedule3 = 3,

		/// <summary>
		/// Used to describe controlled substance schedule 4
		/// </summary>
		Schedule4 = 4,

		/// <summary>
		/// Used to describe controlled substance schedule 5
		/// </summary>
		Schedule5 = 5,
	}
}
