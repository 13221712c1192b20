using System;

namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
	/// <summary>
	/// Used as a parameter in the PrescriberGrant.
	/// </summary>
	[Flags]
	public enum FeatureLevel
	{
		/// <summary>
		/// The Prescriber cannot use Eprescribing and they will be unlicensed.
		/// </summary>
		None = 0,
	}
}
