/*
 * Declares the same lookup shape as the ClearGage one, but with generic partner statement
 * credentials.
 */
using System;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;

namespace FrameworkBO.Server.Partner.Statements
{
    public interface IPartnerCredentialsIdLookup
    {
        string LookupIdByFinancialCenter(PartnerStatementCredentials statementCredentials, Guid financialCenterUid);
    }
}
