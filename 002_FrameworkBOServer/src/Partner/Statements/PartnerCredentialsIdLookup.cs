/*
 * Picks the partner id to use for statements from one set of partner credentials. It returns
 * either the single id kept for use without financial centers, or the id of the financial center
 * whose guid matches the one given. Missing input, or no match, yields null rather than an
 * exception.
 */
using System;
using System.Linq;
using cyviRix.FrameworkBO.Services.Partner.Statements.Models;

namespace FrameworkBO.Server.Partner.Statements
{
    public class PartnerCredentialsIdLookup : IPartnerCredentialsIdLookup

    {
        public string LookupIdByFinancialCenter(PartnerStatementCredentials statementCredentials, Guid financialCenterUid)
        {
            if (statementCredentials == null)
            {
                return null;
            }

            // UseFinancialCenters decides the branch; when it is false the financialCenterUid
            // argument is ignored.
            return !(statementCredentials.UseFinancialCenters)
                ? FindIdWhenUseFinancialCentersIsFalse(statementCredentials)
                : FindIdWhenUsingFinancialCenters(statementCredentials, financialCenterUid);
        }

        private string FindIdWhenUsingFinancialCenters(PartnerStatementCredentials statementCredentials, Guid financialCenterUid)
        {
            if (statementCredentials.FinancialCenters == null)
            {
                return null;
            }

            // Guid.Empty is rejected because ToGuid also yields Guid.Empty for any entry whose
            // Guid string fails to parse, so an empty key would otherwise match such entries.
            if (financialCenterUid == Guid.Empty)
            {
                return null;
            }

            return
                statementCredentials.FinancialCenters.Where(fc => ToGuid(fc.Guid) == financialCenterUid)
                    .Select(fc => fc.PartnerId)
                    .FirstOrDefault();
        }

        private string FindIdWhenUseFinancialCentersIsFalse(PartnerStatementCredentials statementCredentials)
        {
            if (statementCredentials.NoFinancialCenter == null)
            {
                return null;
            }
            return statementCredentials.NoFinancialCenter.PartnerId;
        }

        private Guid ToGuid(string guid)
        {
            Guid.TryParse(guid, out var guidObj);
            return guidObj;
        }
    }
}
