/*
 * Contract that returns a string id for a financial center, using the supplied credentials.
 */
using System;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage
{
    public interface IClearGageIdLookup
    {
        string LookupIdByFinancialCenter(ClearGageCredentials credentials, Guid financialCenterUid);
    }
}
