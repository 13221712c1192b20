/*
 * Turns coded values from eligibility responses into readable text. Most methods are fixed switch
 * tables. Each returns the description for an exact, case-sensitive code match and otherwise hands
 * back the code unchanged. The remaining methods look codes up through entity factories bound to
 * the ObjectContext given at construction, taking the first match on ANSICode or Code; insurance
 * types are delegated to InsuranceTypeDescription.
 */
using System;
using cyviRix.Prm.BusinessObject;
using Neo.Framework;

namespace FrameworkBO.Util
{
    /// <summary>
    /// Helper for converting X12 codes (eligibility codes not procedure/diagnosis codes) to description.
    /// </summary>
    public class X12CodeToDescription
    {
        /// <summary>
        /// Only the factory-based lookups use this context; the switch tables work without it.
        /// </summary>
        protected Neo.Core.ObjectContext objectContext;
        public X12CodeToDescription(Neo.Core.ObjectContext objectContext)
        {
            this.objectContext = objectContext;
        }

        /// <summary>
        /// Digits 1 to 8 are active or inactive coverage states, and letters are benefit kinds.
        /// Two-letter codes such as CB and MC are separate cases, not prefixes of C and M. An
        /// unknown code such as "Z" comes back as "Z", and a null code falls to the default and
        /// returns null.
        /// </summary>
        public string GetEligibilityOrBenefitInfoDescription(string code)
        {
            switch (code)
            {
            case "1" :
                return "Active Coverage";
            case "2" :
                return "Active - Full Risk Capitation";
            case "3" :
                return "Active - Services Capitated";
            case "4" :
                return "Active - Services Capitated to Primary Care Physician";
            case "5" :
                return "Active - Pending Investigation";
            case "6" :
                return "Inactive";
            case "7" :
                return "Inactive - Pending Eligibility Update";
            case "8" :
                return "Inactive - Pending Investigation";
            case "A" :
                return "Co-Insurance";
            case "B" :
                return "Co-Payment";
            case "C" :
                return "Deductible";
            case "CB" :
                return "Coverage Basis";
            case "D" :
                return "Benefit Description";
            case "E" :
                return "Exclusions";
            case "F" :
                return "Limitations";
            case "G" :
                return "Out of Pocket (Stop Loss)";
            case "H" :
                return "Unlimited";
            case "I" :
                return "Non-Covered";
            case "J" :
                return "Cost Containment";
            case "K" :
                return "Reserve";
            case "L" :
                return "Primary Care Provider";
            case "M" :
                return "Pre-existing Condition";
            case "MC" :
                return "Managed Care Coordinator";
            case "N" :
                return "Services Restricted to Following Provider";
            case "O" :
                return "Not Deemed a Medical Necessity";
            case "P" :
                return "Benefit Disclaimer - Not recommended. See section 1.3.10 Disclaimers Within the Transaction.";
            case "Q" :
                return "Second Surgical Opinion Required";
            case "R" :
                return "Other or Additional Payor";
            case "S" :
                return "Prior Year(s) History";
            case "T" :
                return "Card(s) Reported Lost/Stolen";
            case "U" :
                return "Contact Following Entity for Eligibility or Benefit Information";
            case "V" :
                return "Cannot Process";
            case "W" :
                return "Other Source of Data";
            case "X" :
                return "Health Care Facility";
            case "Y" :
                return "Spend Down";
            default :
                return code;
            }
        }

        /// <summary>
        /// Delegates entirely to InsuranceTypeDescription, so handling of unknown or null codes
        /// follows that class.
        /// </summary>
        public string GetInsuranceTypeDescription(string code)
        {
            return cyviRix.FrameworkBO.Util.InsuranceTypeDescription.GetDescription(code);
        }

        /// <summary>
        /// The codes are numeric strings matched as text, so "06" or " 6" does not match "6" and
        /// comes back unchanged.
        /// </summary>
        public string GetTimePeriodDescription(string code)
        {
            switch (code)
            {
            case "6" :
                return "Hour";
            case "7" :
                return "Day";
            case "13" :
                return "24 Hours";
            case "21" :
                return "Years";
            case "22" :
                return "Service Year";
            case "23" :
                return "Calendar Year";
            case "24" :
                return "Year to Date";
            case "25" :
                return "Contract";
            case "26" :
                return "Episode";
            case "27" :
                return "Visit";
            case "28" :
                return "Outlier";
            case "29" :
                return "Remaining";
            case "30" :
                return "Exceeded";
            case "31" :
                return "Not Exceeded";
            case "32" :
                return "Lifetime";
            case "33" :
                return "Lifetime Remaining";
            case "34" :
                return "Month";
            case "35" :
                return "Week";
            case "36" :
                return "Admisson";
            default :
                return code;
            }
        }

        /// <summary>
        /// The S7 and S8 descriptions carry usage guidance and are returned in full as display
        /// text.
        /// </summary>
        public string GetQuantityQualifierDescription(string code)
        {
            switch (code)
            {
            case "99" :
                return "Quantity Used";
            case "CA" :
                return "Covered - Actual";
            case "CE" :
                return "Covered - Estimated";
            case "DB" :
                return "Deductible Blood Units";
            case "DY" :
                return "Days";
            case "HS" :
                return "Hours";
            case "LA" :
                return "Life-time Reserve - Actual";
            case "LE" :
                return "Life-time Reserve - Estimated";
            case "MN" :
                return "Month";
            case "P6" :
                return "Number of Services or Procedures";
            case "QA" :
                return "Quantity Approved";
            case "S7" :
                return "Age, High Value - Use this code when a benefit is based on a maximum age for the patient.";
            case "S8" :
                return "Age, Low Value - Use this code when a benefit is based on a minimum age for the patient.";
            case "VS" :
                return "Visits";
            case "YY" :
                return "Years";
            default :
                return code;
            }
        }

        /// <summary>
        /// The result is a description, not a qualifier; an unmatched code falls back to itself.
        /// </summary>
        public string GetReferenceIdentificationQualifier(string code)
        {
            switch (code)
            {
            case "18" :
                return "Plan Number";
            case "1L" :
                return "Group or Policy Number";
            case "1W" :
                return "Member Identification Number";
            case "49" :
                return "Family Unit Number";
            case "6P" :
                return "Group Number";
            case "EA" :
                return "Medical Record Identification Number";
            case "EJ" :
                return "Patient Account Number";
            case "F6" :
                return "Health Insurance Claim (HIC) Number";
            case "GH" :
                return "Identification Card Serial Number";
            case "HJ" :
                return "Identity Card Number";
            case "IF" :
                return "Issue Number";
            case "IG" :
                return "Insurance Policy Number";
            case "M7" :
                return "Medical Assistance Category";
            case "N6" :
                return "Plan Network Identification Number";
            case "NQ" :
                return "Medicaid Recipient Identification Number";
            case "Q4" :
                return "Prior Identifier Number";
            case "SY" :
                return "Social Security Number";
            default :
                return code;
            }
        }

        /// <summary>
        /// The three-letter codes PRP, SEP and TTP sit alongside two-character codes and are
        /// matched as whole strings, so "PR" and "PRP" never collide.
        /// </summary>
        public string GetIdentificationCodeQualifier(string code)
        {
            switch (code)
            {
            case "03" :
                return "Dependent";
            case "13" :
                return "Contracted Service Provider";
            case "1P" :
                return "Provider";
            case "24" :
                return "Employer’s Identification Number";
            case "2B" :
                return "Third-Party Administrator";
            case "34" :
                return "Social Security Number";
            case "36" :
                return "Employer";
            case "46" :
                return "Electronic Transmitter Identification Number (ETIN)";
            case "73" :
                return "Other Physician";
            case "FA" :
                return "Facility";
            case "FI" :
                return "Federal Taxpayer’s Identification Number";
            case "GP" :
                return "Gateway Provider";
            case "IL" :
                return "Insured or Subscriber";
            case "LR" :
                return "Legal Representative";
            case "MI" :
                return "Member Identification Number";
            case "NI" :
                return "National Association of Insurance Commissioners (NAIC) Identification";
            case "P3" :
                return "Primary Care Provider";
            case "P4" :
                return "Prior Insurance Carrier";
            case "P5" :
                return "Plan Sponsor";
            case "PI" :
                return "Payor Identification";
            case "PP" :
                return "Pharmacy Processor Number";
            case "PR" :
                return "Payer";
            case "PRP" :
                return "Primary Payer";
            case "SEP" :
                return "Secondary Payer";
            case "SV" :
                return "Service Provider Number";
            case "TTP" :
                return "Tertiary Payer";
            case "VN" :
                return "Vendor";
            case "X3" :
                return "Utilization Management Organization";
            case "XV" :
                return "Health Care Financing Administration National PlanID";
            case "XX" :
                return "Health Care Financing Administration National Provider Identifier";
            default :
                return code;
            }
        }

        /// <summary>
        /// Only the five listed relationship values are mapped; any other value comes back as
        /// given.
        /// </summary>
        public string GetRelationshipCode(string code)
        {
            switch (code)
            {
            case "01" :
                return "Spouse";
            case "18" :
                return "Self";
            case "19" :
                return "Child";
            case "21" :
                return "Unknown";
            case "34" :
                return "Other Adult";
            default :
                return code;
            }
        }

        /// <summary>
        /// Matching is case-sensitive, so a lower-case "f" is not mapped and is returned unchanged.
        /// </summary>
        public string GetStudentCode(string code)
        {
            switch (code)
            {
            case "F" :
                return "Full-Time";
            case "N" :
                return "Not a Student";
            case "P" :
                return "Part-Time";
            default :
                return code;
            }
        }

        /// <summary>
        /// Numbers are compared as strings, so "0102" does not match "102" and is returned as is.
        /// </summary>
        public string GetDateTimeQualifier(string code)
        {
            switch (code)
            {
            case "102" :
                return "Issue";
            case "152" :
                return "Effective Date of Change";
            case "193" :
                return "Period Start";
            case "194" :
                return "Period End";
            case "198" :
                return "Completion";
            case "290" :
                return "Coordination of Benefits";
            case "291" :
                return "Plan";
            case "292" :
                return "Benefit";
            case "295" :
                return "Primary Care Provider";
            case "304" :
                return "Latest Visit or Consultation";
            case "307" :
                return "Eligibility";
            case "318" :
                return "Added";
            case "340" :
                return "COBRA Begin";
            case "341" :
                return "COBRA End";
            case "342" :
                return "Premium Paid to Date Begin";
            case "343" :
                return "Premium Paid to Date End";
            case "346" :
                return "Plan Begin";
            case "347" :
                return "Plan End";
            case "348" :
                return "Benefit Begin";
            case "349" :
                return "Benefit End";
            case "356" :
                return "Eligibility Begin";
            case "357" :
                return "Eligibility End";
            case "382" :
                return "Enrollment";
            case "435" :
                return "Admission";
            case "442" :
                return "Date of Death";
            case "458" :
                return "Certification";
            case "472" :
                return "Service";
            case "539" :
                return "Policy Effective";
            case "540" :
                return "Policy Expiration";
            case "636" :
                return "Date of Last Update";
            default :
                return code;
            }
        }

        /// <summary>
        /// Returns the code set's short name rather than a full description; for example, "CJ"
        /// gives "CPT".
        /// </summary>
        public string GetProductOrServiceIDQualifier(string code)
        {
            switch (code)
            {
            case "AD" :
                return "ADAC";
            case "CJ" :
                return "CPT";
            case "HC" :
                return "HCPCS";
            case "ID" :
                return "ICD-9-CM";
            case "IV" :
                return "HIEC";
            case "N4" :
                return "NDC";
            case "ZZ" :
                return "Mutually Defined";
            default :
                return code;
            }
        }

        /// <summary>
        /// Maps communication number qualifiers, such as "TE" to "Telephone", and returns any other
        /// code unchanged.
        /// </summary>
        public string GetCommunicationNumberQualifier(string code)
        {
            switch (code)
            {
            case "ED" :
                return "Electronic Data Interchange Access Number";
            case "EM" :
                return "Electronic Mail";
            case "EX" :
                return "Telephone Extension";
            case "FX" :
                return "Facsimile";
            case "TE" :
                return "Telephone";
            default :
                return code;
            }
        }

        /// <summary>
        /// Unlike the switch tables, a miss here returns String.Empty rather than the code, so an
        /// unknown level shows blank. The lookup takes the first ListEligibilityCoverageLevel whose
        /// ANSICode equals the code.
        /// </summary>
        public string GetCoverageLevelCode(string code)
        {
            ListEligibilityCoverageLevel level = new ListEligibilityCoverageLevelFactory(objectContext).FindFirst("ANSICode={0}", new object[] {code});
            if (level == null)
            {
                return String.Empty;
            }
            return level.Name;
        }

        /// <summary>
        /// Goes through GetEligibilityServiceType and returns the type's Name, or the code itself
        /// when no row matches.
        /// </summary>
        public string GetEligibilityServiceTypeDescription(string code)
        {
            ListEligibilityServiceType serviceType = GetEligibilityServiceType(code);
            if (serviceType == null)
            {
                return code;
            }
            return serviceType.Name;
        }

        /// <summary>
        /// Looks up a ListProcedure by Code and returns the code joined to its short description.
        /// For example, code "X" with short description "Y" gives "X - Y"; with no match, the bare
        /// code is returned.
        /// </summary>
        public string GetProcedureCode(string code)
        {
            ListProcedure listProcedure = new ListProcedureFactory(objectContext).FindFirst("Code={0}", new object[] {code});
            if (listProcedure == null)
            {
                return code;
            }
            return code + " - " + listProcedure.ShortDescription;
        }

        /// <summary>
        /// Follows the same pattern as GetProcedureCode, but the modifier is matched on ANSICode
        /// rather than Code.
        /// </summary>
        public string GetModifierCode(string code)
        {
            ListProcedureModifier listModifier = new ListProcedureModifierFactory(objectContext).FindFirst("ANSICode={0}", new object[] {code});
            if (listModifier == null)
            {
                return code;
            }
            return code + " - " + listModifier.ShortDescription;
        }

        /// <summary>
        /// Returns the first matching service type entity, or null. Each call creates a new factory
        /// and queries again, with nothing cached between calls.
        /// </summary>
        public ListEligibilityServiceType GetEligibilityServiceType(string code)
        {
            return new ListEligibilityServiceTypeFactory(objectContext).FindFirst("ANSICode={0}", new object[] {code});
        }
    }
}
