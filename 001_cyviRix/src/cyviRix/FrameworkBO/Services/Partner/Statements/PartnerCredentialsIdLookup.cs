/*
 * Resolves a partner id from statement credentials for a financial center. When the credentials do
 * not use financial centers, the id comes from the single NoFinancialCenter entry. Otherwise it is
 * the PartnerId of the first financial center whose Guid string parses to the requested Guid. Null
 * credentials, a missing entry, an empty Guid or no match all yield null.
 */
namespace cyviRix.FrameworkBO.Services.Partner.Statements
{
    using Models;
    using System;
    using System.Linq;

    public class PartnerCredentialsIdLookup : IPartnerCredentialsIdLookup
    {
        public string LookupIdByFinancialCenter(
            PartnerStatementCredentials statementCredentials, Guid financialCenterUid)
        {
            if (statementCredentials == null)
            {
                return null;
            }

            if (!statementCredentials.UseFinancialCenters)
            {
                return FindIdWhenUseFinancialCentersIsFalse(statementCredentials);
            }
            
            return FindIdWhenUsingFinancialCenters(statementCredentials, financialCenterUid);
        }

        private string FindIdWhenUsingFinancialCenters(
            PartnerStatementCredentials statementCredentials, Guid financialCenterUid)
        {
            if (statementCredentials.FinancialCenters == null)
            {
                return null;
            }

            // Rejecting Guid.Empty here matters because ToGuid returns Guid.Empty for any string
            // that fails to parse, so an empty key could otherwise match a malformed entry.
            if (financialCenterUid == Guid.Empty)
            {
                return null;
            }

            // The first match wins: if two centers carry the same Guid, the earlier one's
            // PartnerId is returned and the later one is ignored.
            var foundFinancialCenter =
                statementCredentials.FinancialCenters.Where(fc
                    => ToGuid(fc.Guid) == financialCenterUid)
                    .Select(fc => fc.PartnerId)
                    .FirstOrDefault();

            return foundFinancialCenter;
        }

        private string FindIdWhenUseFinancialCentersIsFalse(
            PartnerStatementCredentials statementCredentials)
        {
            if (statementCredentials.NoFinancialCenter == null)
            {
                return null;
            }
            return statementCredentials.NoFinancialCenter.PartnerId;
        }

        private Guid ToGuid(string guid)
        {
            // The parse result is ignored, so a failed parse leaves uid as Guid.Empty.
            Guid.TryParse(guid, out var uid);
            return uid;
        }
    }
}
