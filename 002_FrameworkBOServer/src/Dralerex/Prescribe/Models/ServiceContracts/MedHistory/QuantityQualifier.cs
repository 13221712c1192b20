namespace Dralerex.Prescribe.Models.ServiceContracts.MedHistory
{
	/// <summary>
	/// A value that represents quantity qualifier.
	/// </summary>
	public enum QuantityQualifier
	{
		/// <summary>
		/// A value that represents quantity qualifier original.
		/// </summary>
		[Dralerex.Prescribe.Models.Attributes.Code("38")]
		Original = 0,

		/// <summary>
		/// A value that represents quantity qualifier remaining.
		/// </summary>
		[Dralerex.Prescribe.Models.Attributes.Code("40")]
		Remaining = 1,

		/// <summary>
		/// A value that represents quantity qualifier received.
		/// </summary>
		[Dralerex.Prescribe.Models.Attributes.Code("87")]
		Received = 2,

		/// <summary>
		/// A value that represents quantity qualifier sufficient.
		/// </summary>
		[Dralerex.Prescribe.Models.Attributes.Code("QS")]
		Sufficient = 3,

		/// <summary>
		/// A value that represents quantity qualifier compound final.
		/// </summary>
		[Dralerex.Prescribe.Models.Attributes.Code("CF")]
		CompoundFinal = 4,

		/// <summary>
		/// Use maps to the code UQ; the enum value 5 and the code are separate, so serialized codes
		/// must come from the Code attribute, not from the number.
		/// </summary>
		[Dralerex.Prescribe.Models.Attributes.Code("UQ")]
		Use = 5,

		/// <summary>
		/// A value that represents quantity qualifier transferred.
		/// </summary>
		[Dralerex.Prescribe.Models.Attributes.Code("UT")]
		Transferred = 6,
	}
}
