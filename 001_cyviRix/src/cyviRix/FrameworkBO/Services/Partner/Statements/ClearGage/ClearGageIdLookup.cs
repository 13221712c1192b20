/*
 * Picks the ClearGage id for a financial center from a set of credentials. Null credentials yield
 * null. When UseFinancialCenters is false, the single no-financial-center entry supplies the id;
 * otherwise the id is looked up among the financial centers.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;
using System;
using System.Linq;

namespace cyviRix.FrameworkBO.Services.Partner.Statements.ClearGage
{
    public class ClearGageIdLookup : IClearGageIdLookup
    {
        public string LookupIdByFinancialCenter(ClearGageCredentials credentials, Guid financialCenterUid)
        {
            if (credentials == null)
            {
                return null;
            }

            if (!credentials.UseFinancialCenters)
            {
                return FindIdWhenUseFinancialCentersIsFalse(credentials);
            }

            return FindIdWhenUsingFinancialCenters(credentials, financialCenterUid);
        }

        private string FindIdWhenUsingFinancialCenters(ClearGageCredentials credentials, Guid financialCenterUid)
        {
            if (credentials.financialCenters == null)
            {
                return null;
            }

            // With an empty uid, an id comes back only when exactly one center is listed: one
            // center returns its id, and zero or two return null. A non-empty uid returns the
            // first center whose parsed Guid matches, or null when none does.
            if (financialCenterUid == Guid.Empty && credentials.financialCenters.Count() != 1)
            {
                return null;
            }

            if (financialCenterUid == Guid.Empty)
            {
                return credentials.financialCenters[0].ClearGageID;
            }

            return credentials.financialCenters
                .Where(fc => ToGuid(fc.Guid) == financialCenterUid)
                .Select(fc => fc.ClearGageID)
                .FirstOrDefault();
        }

        private string FindIdWhenUseFinancialCentersIsFalse(ClearGageCredentials credentials)
        {
            if (credentials.noFinancialCenter == null)
            {
                return null;
            }
            return credentials.noFinancialCenter.ClearGageID;
        }

        /// <summary>
        /// A string that does not parse leaves Guid.Empty, so that center never matches a non-empty
        /// uid.
        /// </summary>
        private Guid ToGuid(string guid)
        {
            Guid.TryParse(guid, out Guid result);
            return result;
        }
    }
}
