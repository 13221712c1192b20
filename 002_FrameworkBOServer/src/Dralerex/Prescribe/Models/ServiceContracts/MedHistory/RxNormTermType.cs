namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
	/// <summary>
	/// DRALEREX Primary grouping of RxNorm Term Types
	/// </summary>
	public enum RxNormTermType
	{
		/// <summary>
		/// DRALEREX RxNorm Term Type of SCD
		/// </summary>
		SemanticClinicalDrug = 1,

		/// <summary>
		/// DRALEREX RxNorm Term Type of SBD
		/// </summary>
		SemanticBrandedDrug = 2,

		/// <summary>
		/// DRALEREX RxNorm Term Type of GPCK
		/// </summary>
		GenericPack = 3,

		/// <summary>
		/// DRALEREX RxNorm Term Type of BPCK
		/// </summary>
		BrandedPack = 4,
	}
}
