/*
 * Picks a ClearGage ID out of a credentials object. With UseFinancialCenters off, the
 * noFinancialCenter entry supplies the ID. With it on, the ID comes from the financialCenters
 * entry whose Guid string matches the requested uid. Any missing piece yields null rather than an
 * exception.
 */
using System;
using System.Linq;
using cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage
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

            // An empty uid is accepted only when exactly one center exists; with zero centers or
            // with two or more, the choice is ambiguous and null is returned.
            if (financialCenterUid == Guid.Empty)
            {
                if (credentials.financialCenters.Count() != 1)
                {
                    return null;
                }

                return credentials.financialCenters[0].ClearGageID;
            }

            return credentials.financialCenters.
                Where(fc => ToGuid(fc.Guid) == financialCenterUid).
                Select(fc => fc.ClearGageID).
                FirstOrDefault();
        }

        private string FindIdWhenUseFinancialCentersIsFalse(ClearGageCredentials credentials)
        {
            if (credentials.noFinancialCenter == null)
            {
                return null;
            }

            return credentials.noFinancialCenter.ClearGageID;
        }

        private Guid ToGuid(string guid)
        {
            // TryParse leaves Guid.Empty on failure, so a center with a malformed Guid string
            // never matches the non-empty requested uid.
            Guid.TryParse(guid, out var result);
            return result;
        }
    }
}
