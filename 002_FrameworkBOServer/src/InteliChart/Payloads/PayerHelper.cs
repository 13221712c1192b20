using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Payloads
{
	/// <summary>
	/// Checks that payer address fields are complete before a payer is sent.
	/// </summary>
	public static class PayerHelper
	{

		/// <summary>
		/// SavePayerDto has required properties to be valid based on InteliChart. If any one is missing, then report not valid.
		/// </summary>
		public static SavePayerDto ValidateSavePayer(this SavePayerDto savePayer)
		{	
			// Returns null for a null payer or an empty required address field, so callers can
			// skip the payer. Otherwise the same instance is returned unchanged.
			if (savePayer == null)
			{
				return null;
			}

			if (string.IsNullOrEmpty(savePayer.AddressLine1))
			{
				return null;
			}

			if (string.IsNullOrEmpty(savePayer.City))
			{
				return null;
			}

			if (string.IsNullOrEmpty(savePayer.StateProvince))
			{
				return null;
			}

			if (string.IsNullOrEmpty(savePayer.PostalCode))
			{
				return null;
			}

			return savePayer;
		}
	}
}
