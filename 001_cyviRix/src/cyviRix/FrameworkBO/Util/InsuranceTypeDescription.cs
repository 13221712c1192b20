/*
 * Maps short insurance type codes to readable descriptions using a single private dictionary that
 * is built once, when the class is first used. GetDescription is the only way in, and it falls
 * back to the code itself, so callers always get something they can display whether or not the
 * code is known.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// The shared table of X12 insurance type codes (element 1336) and their descriptions.
    /// </summary>
    public static class InsuranceTypeDescription
    {
        /// <summary>
        /// The dictionary uses the default string comparer, so lookups are exact and
        /// case-sensitive: "mb" or " MB" is not found and comes back unchanged. Since the
        /// initializer calls Add, a duplicate key here would throw when the class is first used.
        /// </summary>
        private static readonly Dictionary<string, string> descriptions = new Dictionary<string, string>
        {
            { "12", "Medicare Secondary Working Aged Beneficiary or Spouse with Employer Group Health Plan" },
            { "13", "Medicare Secondary End-Stage Renal Disease Beneficiary in the Mandated Coordination Period with an Employer's Group Health Plan" },
            { "14", "Medicare Secondary, No-fault Insurance including Auto is Primary" },
            { "15", "Medicare Secondary Worker's Compensation" },
            { "16", "Medicare Secondary Public Health Service (PHS) or Other Federal Agency" },
            { "41", "Medicare Secondary Black Lung" },
            { "42", "Medicare Secondary Veteran's Administration" },
            { "43", "Medicare Secondary Disabled Beneficiary Under Age 65 with Large Group Health Plan (LGHP)" },
            { "47", "Medicare Secondary, Other Liability Insurance is Primary" },
            { "AP", "Auto Insurance Policy" },
            { "C1", "Commercial" },
            { "CO", "Consolidated Omnibus Budget Reconciliation Act (COBRA)" },
            { "CP", "Medicare Conditionally Primary" },
            { "D", "Disability" },
            { "DB", "Disability Benefits" },
            { "EP", "Exclusive Provider Organization" },
            { "FF", "Family or Friends" },
            { "GP", "Group Policy" },
            { "HM", "Health Maintenance Organization (HMO)" },
            { "HN", "Health Maintenance Organization (HMO) - Medicare Risk" },
            { "HS", "Special Low Income Medicare Beneficiary" },
            { "IN", "Indemnity" },
            { "IP", "Individual Policy" },
            { "LC", "Long Term Care" },
            { "LD", "Long Term Policy" },
            { "LI", "Life Insurance" },
            { "LT", "Litigation" },
            { "MA", "Medicare Part A" },
            { "MB", "Medicare Part B" },
            { "MC", "Medicaid" },
            { "MH", "Medigap Part A" },
            { "MI", "Medigap Part B" },
            { "MP", "Medicare Primary" },
            { "OT", "Other" },
            { "PE", "Property Insurance - Personal" },
            { "PL", "Personal" },
            { "PP", "Personal Payment (Cash - No Insurance)" },
            { "PR", "Preferred Provider Organization (PPO)" },
            { "PS", "Point of Service (POS)" },
            { "QM", "Qualified Medicare Beneficiary" },
            { "RP", "Property Insurance - Real" },
            { "SP", "Supplemental Policy" },
            { "TF", "Tax Equity Fiscal Responsibility Act (TEFRA)" },
            { "WC", "Workers Compensation" },
            { "WU", "Wrapped Up Policy" },
        };

        /// <summary>
        /// The description of an insurance type code; an unknown code, including null, comes back unchanged.
        /// </summary>
        public static string GetDescription(string code)
        {
            string description;
            // The null check matters because TryGetValue throws on a null key. Examples: "MB"
            // gives "Medicare Part B", "ZZ" gives "ZZ", and null gives null.
            return code != null && descriptions.TryGetValue(code, out description) ? description : code;
        }
    }
}
