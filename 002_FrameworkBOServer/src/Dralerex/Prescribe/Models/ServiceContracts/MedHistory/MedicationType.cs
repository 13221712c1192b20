namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
	/// <summary>
	/// A value that represents the type of medication.
	/// </summary>
	public enum MedicationType
	{
		/// <summary>
		/// Used to describe a prescribed medication.
		/// </summary>
		Prescribed = 0,

		/// <summary>
		/// Used to describe a dispensed medication.
		/// </summary>
		Dispensed = 1,

		/// <summary>
		/// Used to describe a medication requested by pharmacy.
		/// </summary>
		PharmacyRequested = 2,
	}
}
