/*
 * Declares looking up a string id for a financial center with the given ClearGage credentials.
 */
using System;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;

namespace FrameworkBO.Server.Partner.Statements.ClearGage
{
    public interface IClearGageIdLookup
    {
        string LookupIdByFinancialCenter(ClearGageCredentials credentials, Guid financialCenterUid);
    }
}
