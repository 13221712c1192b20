/*
 * Provides the code-system OIDs and status codes used during clinical information reconciliation,
 * plus a lookup from an OID to a short code-system name.
 */
namespace cyviRix.Prm.Client.UI.Attachments.ClinicalInformationReconciliation
{
    public class CcdCodes
    {
        public const string CodeSystemRxNormOid = "2.16.840.1.113883.6.88";
        public const string CodeSystemSnoMedOid = "2.16.840.1.113883.6.96";
        public const string CodeSystemNdcOid = "2.16.840.1.113883.6.69";
        public const string StatusCodeInActive = "73425007";
        public const string StatusCodeActive = "55561003";

        /// <summary>
        /// readonly fixes only the list reference, so entries can still be added or removed at
        /// runtime and the change is seen by every user.
        /// </summary>
        public static readonly System.Collections.Generic.List<string> Icd9CodeSystem
            = new System.Collections.Generic.List<string>() { "2.16.840.1.113883.6.103", "2.16.840.1.113883.6.2" };

        public static readonly System.Collections.Generic.List<string> Icd10CodeSystem
            = new System.Collections.Generic.List<string>() { "2.16.840.1.113883.6.3", "2.16.840.1.113883.6.90" };

        /// <summary>
        /// Only the SNOMED, RxNorm and NDC OIDs have names. The ICD-9 and ICD-10 OIDs, null and any
        /// other string return UNKNOWN.
        /// </summary>
        public static string GetCodingSystemName(string codingSystemIdentifier)
        {
            switch (codingSystemIdentifier)
            {
                case CodeSystemSnoMedOid:
                    return "SNOMED";
                case CodeSystemRxNormOid:
                    return "RXNORM";
                case CodeSystemNdcOid:
                    return "NDC";
                default:
                    return "UNKNOWN";
            }
        }
    }
}
