using System;
using System.Linq;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;

namespace FrameworkBO.Server.Partner.Statements.ClearGage
{
	/// <summary>
	/// Resolves the ClearGage account ID for one financial center. Every path returns null instead
	/// of throwing when the data is missing.
	/// </summary>
	public class ClearGageIdLookup : IClearGageIdLookup
	{
		public string LookupIdByFinancialCenter(ClearGageCredentials credentials, Guid financialCenterUid)
		{
			if (credentials == null) return null;

			if (!credentials.UseFinancialCenters)
				return FindIdWhenUseFinancialCentersIsFalse(credentials);

			return FindIdWhenUsingFinancialCenters(credentials, financialCenterUid);
		}

		/********** F I N D   I D   W H E N   U S I N G   F I N A N C I A L   C E N T E R S *********/

		private string FindIdWhenUsingFinancialCenters(ClearGageCredentials credentials, Guid financialCenterUid)
		{
			// With financial centers in use, an empty Guid resolves to an ID only when exactly one
			// center exists. For example, with two centers and Guid.Empty the result is null, not
			// the first center.
			if (credentials.financialCenters == null) return null; //... unlikely if UseFinancialCenters == true.

			//  If nothing was supplied and thereis ONLY ONE financial center in the list.  If noting was supplied and credentials
			// are using FinancialCenters, then we return the first FinancialCenter's ID
			if (financialCenterUid == Guid.Empty)
			{
				return (credentials.financialCenters.Count() == 1)
					? credentials.financialCenters[0].ClearGageID
					: null;
			}

			//  Find the ID of the financial center passed in.
			return credentials.financialCenters
					.Where(fc => ToGuid(fc.Guid) == financialCenterUid)
					.Select(fc => fc.ClearGageID)
					.FirstOrDefault();
		}

		/******* F I N D   I D   W H E N   U S E   F I N A N C I A L   C E N T E R S   I S   F A L S E   *******/

		private string FindIdWhenUseFinancialCentersIsFalse(ClearGageCredentials credentials)
		{
			return (credentials.noFinancialCenter == null)
				? null		// ... unlikely since Validation ensures this is here if UseFinancialCenters == false.
				: credentials.noFinancialCenter.ClearGageID;
		}

		/// <summary>
		/// On a null or malformed string, TryParse leaves the output as Guid.Empty, so the method
		/// never throws.
		/// </summary>
		private Guid ToGuid(string guid)
		{
			Guid.TryParse(guid, out var g);
			return g;
		}
	}
}
