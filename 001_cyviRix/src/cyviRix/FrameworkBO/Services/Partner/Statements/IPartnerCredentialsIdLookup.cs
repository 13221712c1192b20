/*
 * Same lookup as the ClearGage one but with generic PartnerStatementCredentials: it returns an id
 * string for a financial center Guid.
 */
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;
using System;

namespace cyviRix.FrameworkBO.Services.Partner.Statements
{
	public interface IPartnerCredentialsIdLookup
	{
		string LookupIdByFinancialCenter(PartnerStatementCredentials statementCredentials, Guid financialCenterUid);

	}
}
