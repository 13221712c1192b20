/*
 * Looks up a ClearGage identifier string for a financial center Guid, using the supplied ClearGage
 * credentials.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;
using System;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.ClearGage
{
	public interface IClearGageIdLookup
	{
		string LookupIdByFinancialCenter(ClearGageCredentials credentials, Guid financialCenterUid);
	}
}
