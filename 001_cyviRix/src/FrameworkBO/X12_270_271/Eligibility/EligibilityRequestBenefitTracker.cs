/*
 * Records benefit values from an eligibility response onto one EligibilityRequest. The methods
 * share a private list of field keys: a setter checks its key, writes the field and adds the key,
 * so later values for that field are ignored. Copays are the exception, since a new copay can
 * replace an earlier one when it compares lower or higher. Copayment fills the primary, specialist
 * and other copay slots in that order, and ReorderCopayments can then swap primary and specialist.
 * EligibilityStatus applies a status only when the subscriber relationship fits the coverage
 * level, using CalculateCoverage and the per-level code tables.
 */
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using cyviRix.Framework.Reporting;
namespace FrameworkBO.X12_270_271.Eligibility
{
    public class EligibilityRequestBenefitTracker
    {
        /// <summary>
        /// Keys of request fields this tracker has already set. Each key is added only after its
        /// field is written, so a new tracker starts with every field open.
        /// </summary>
        private readonly List<string> itemUpdated;
        /// <summary>
        /// The request every setter writes into; all results are written onto this object rather
        /// than returned.
        /// </summary>
        private readonly EligibilityRequest eligibilityRequest;
        public EligibilityRequestBenefitTracker(EligibilityRequest eligibilityRequest)
        {
            itemUpdated = new List<string>();
            this.eligibilityRequest = eligibilityRequest;
        }
        /// <summary>
        /// Puts the lower copay in primary. It runs only when both primary and specialist hold
        /// values. For example, primary 40 and specialist 20 become primary 20 and specialist 40.
        /// Equal values and any null leave both fields unchanged.
        /// </summary>
        internal void ReorderCopayments(WorkflowLog workflowLog)
        {
            var log = cyviRix.Framework.Reporting.WorkflowLog.Create(nameof(ReorderCopayments), workflowLog);

            if (eligibilityRequest.CopayPrimaryNull != null)
            {
                if (eligibilityRequest.CopaySpecialistNull != null)
                {
                    log.Add("eligibilityRequest.CopayPrimaryNull != null && eligibilityRequest.CopaySpecialistNull != null", true);
                    if (eligibilityRequest.CopayPrimary > eligibilityRequest.CopaySpecialist)
                    {
                        log.Add("eligibilityRequest.CopayPrimary > eligibilityRequest.CopaySpecialist", true);
                        // The old primary is held first; otherwise both fields would end up with
                        // the specialist value.
                        var oldPrimaryCopay = eligibilityRequest.CopayPrimaryNull;
                        eligibilityRequest.CopayPrimaryNull = eligibilityRequest.CopaySpecialistNull;
                        eligibilityRequest.CopaySpecialistNull = oldPrimaryCopay;
                        if (oldPrimaryCopay.HasValue)
                        {
                            if (oldPrimaryCopay.HasValue)
                            {
                                log.Add($"{nameof(oldPrimaryCopay)}.{nameof(oldPrimaryCopay.Value)}: {oldPrimaryCopay.Value}", true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places one parsed copay into at most one slot, trying primary, then specialist, then
        /// other. The est flags gate each slot, and a null est allows all three. Trace with est
        /// null: 30 goes to primary; 20 replaces it as the lower value; 50 fails the primary test
        /// and goes to the unset specialist; 60 replaces specialist as the higher value; 40 fails
        /// both tests and lands in other. A slot whose flag is false is skipped, and the value
        /// falls through to the next slot.
        /// </summary>
        internal void Copayment(ListEligibilityServiceType est, string copay, WorkflowLog workflowLog)
        {
            var eligibilityRequestLocal = eligibilityRequest;
            var log = WorkflowLog.Create(nameof(Copayment), workflowLog);
            log.Add($"Copay Checked: {est?.Copay}", true);
            log.Add($"Specialty Checked: {est?.SpecialtyCopay}", true);
            log.Add($"Other Checked: {est?.OtherCopay}", true);

            // Empty or unparseable text returns before any slot is written or marked, so it never
            // blocks a later copay.
            var cco = SafeConvertDecimal(copay);
            if (cco == null)
            {
                log.Add("Copay is undefined - Return", true);
                return; // Copay is no defined - Done processing
            }

            // Assign primary copay
            if ((!itemUpdated.Contains("CopayPrimary") || eligibilityRequestLocal.CopayPrimaryNull.GetValueOrDefault() > cco.GetValueOrDefault())
                && (est == null || est.Copay))
            {
                eligibilityRequestLocal.CopayPrimaryNull = cco;
                itemUpdated.Add("CopayPrimary");
            }

            // Assign specialist copay
            else if ((!itemUpdated.Contains("CopaySpecialist") || eligibilityRequestLocal.CopaySpecialistNull.GetValueOrDefault() < cco.GetValueOrDefault())
                && (est == null || est.SpecialtyCopay))
            {
                eligibilityRequestLocal.CopaySpecialistNull = cco;
                itemUpdated.Add("CopaySpecialist");
            }

            // Assign specialist other
            else if (!itemUpdated.Contains("CopayOther"))
            {
                if (est == null || est.OtherCopay)
                {
                    eligibilityRequestLocal.CopayOtherNull = cco;
                    itemUpdated.Add("CopayOther");
                }

            }

            log.Add($"CopayPrimaryNull : {eligibilityRequestLocal.CopayPrimaryNull} ", true);
            log.Add($"CopaySpecialistNull : {eligibilityRequestLocal.CopaySpecialistNull} ", true);
            log.Add($"CopayOtherNull : {eligibilityRequestLocal.CopayOtherNull} ", true);
        }

        /// <summary>
        /// Null values count as zero. The result is true only when current is strictly below
        /// target. For example, null and 5 give true, and 5 and null give false.
        /// </summary>
        private bool IsCurrentValueLess(decimal? currentCopaySpecialistNull, decimal? targetCopaySpecialistNull)
        {
            var current = currentCopaySpecialistNull.GetValueOrDefault();
            var targetCopaySpecialist = targetCopaySpecialistNull.GetValueOrDefault();
            return current < targetCopaySpecialist;
        }

        /// <summary>
        /// Each CalculateCoverageFor method returns true when the relationship code is in its fixed
        /// set. Codes are compared exactly as given, with no trimming, so padded or lowercase input
        /// does not match.
        /// </summary>
        public bool CalculateCoverageForCHD(string relationShipAnsiCode)
        {
            if (relationShipAnsiCode == "09" || relationShipAnsiCode == "10" || relationShipAnsiCode == "17" || relationShipAnsiCode == "19")
                return true;
            return false;
        }

        public bool CalculateCoverageForDEP(string relationShipAnsiCode)
        {
            switch (relationShipAnsiCode)
            {
                case "01":
                case "09":
                case "19":
                case "10":
                case "15":
                case "17":
                case "18":
                case "22":
                case "23":
                case "24":
                    return true;
            }
            return false;
        }

        public bool CalculateCoverageForECH(string relationShipAnsiCode)
        {
            switch (relationShipAnsiCode)
            {
                case "09":
                case "19":
                case "10":
                case "20":
                case "15":
                case "17":
                case "18":
                case "22":
                case "23":
                case "24":
                    return true;
            }
            return false;
        }
        public bool CalculateCoverageForEMP(string relationShipAnsiCode)
        {
            if (relationShipAnsiCode == "18" || relationShipAnsiCode == "20")
                return true;
            return false;
        }
        public bool CalculateCoverageForESP(string relationShipAnsiCode)
        {
            if (relationShipAnsiCode == "01" || relationShipAnsiCode == "18" || relationShipAnsiCode == "20")
                return true;
            return false;
        }
        public bool CalculateCoverageForFAM(string relationShipAnsiCode)
        {
            switch (relationShipAnsiCode)
            {
                case "01":
                case "09":
                case "19":
                case "10":
                case "20":
                case "15":
                case "17":
                case "18":
                case "22":
                case "23":
                case "24":
                    return true;
            }
            return false;
        }
        public bool CalculateCoverageForIND(string relationShipAnsiCode)
        {
            if (relationShipAnsiCode == "18" || relationShipAnsiCode == "20")
                return true;
            return false;
        }
        public bool CalculateCoverageForSPC(string relationShipAnsiCode)
        {
            switch (relationShipAnsiCode)
            {
                case "01":
                case "09":
                case "19":
                case "10":
                case "17":
                case "22":
                case "23":
                    return true;
            }
            return false;
        }
        public bool CalculateCoverageForSPO(string relationShipAnsiCode)
        {
            if (relationShipAnsiCode == "01")
                return true;
            return false;
        }

        /// <summary>
        /// Returns true for a null or empty level or relationship, and for any level code outside
        /// the nine cases. A false result needs both a known level and a relationship outside that
        /// level's table. For example, "EMP " with "01" gives false, while "XYZ" with "01" gives
        /// true.
        /// </summary>
        public bool CalculateCoverage(
    string coverageLevelCode,
    string relationShipAnsiCode)
        {
            if (string.IsNullOrEmpty(coverageLevelCode) || string.IsNullOrEmpty(relationShipAnsiCode))
                return true;

            // Only the level code is trimmed here; the relationship code reaches the tables
            // untouched.
            switch (coverageLevelCode.Trim())
            {
                case "CHD":
                    return CalculateCoverageForCHD(relationShipAnsiCode);
                case "DEP":
                    return CalculateCoverageForDEP(relationShipAnsiCode);
                case "ECH":
                    return CalculateCoverageForECH(relationShipAnsiCode);
                case "EMP":
                    return CalculateCoverageForEMP(relationShipAnsiCode);
                case "ESP":
                    return CalculateCoverageForESP(relationShipAnsiCode);
                case "FAM":
                    return CalculateCoverageForFAM(relationShipAnsiCode);
                case "IND":
                    return CalculateCoverageForIND(relationShipAnsiCode);
                case "SPC":
                    return CalculateCoverageForSPC(relationShipAnsiCode);
                case "SPO":
                    return CalculateCoverageForSPO(relationShipAnsiCode);
            }
            return true;
        }

        /// <summary>
        /// An empty level code returns true before any lookup. Otherwise the relationship comes
        /// from the first AccountInsurance whose PersonInsurancePlanUid matches the request's, and
        /// that code is passed to CalculateCoverage.
        /// </summary>
        public bool PatientMatchesCoverageLevel(ListEligibilityServiceType est, string coverageLevelCode)
        {
            if (string.IsNullOrEmpty(coverageLevelCode))
            {
                return true;
            }
            AccountInsurance accountInsurance = new AccountInsuranceFactory(eligibilityRequest.Context)
                .FindFirst("PersonInsurancePlanUid = {0}", eligibilityRequest.PersonInsurancePlanUid);
            
            string evaluatedSubscriberRelationship = accountInsurance.Relationship.ANSICode;

            return CalculateCoverage(coverageLevelCode, evaluatedSubscriberRelationship);
        }

        /// <summary>
        /// Sets the request's status once, from the first call that passes every check. The order
        /// is: the key or the est flag, then the status lookup by ebiCode, then the coverage match.
        /// Only after all three pass is the field written and marked. A status rejected at any step
        /// leaves the key unmarked, so a later benefit line can still set the status.
        /// </summary>
        public void EligibilityStatus(string ebiCode, ListEligibilityServiceType est, string coverageLevelCode, WorkflowLog workflowLog = null)
        {
            var log = WorkflowLog.Create("EligibilityRequestBenefitTracker.EligibilityStatus", workflowLog);
            log.Add($"{nameof(itemUpdated)}.Contains( EligibilityStatusUid ): {itemUpdated.Contains("EligibilityStatusUid")}", true);
            log.Add($"({nameof(est)} != null): {est != null}", true);
            // A non-null est whose EligibilityStatus flag is false blocks the update. A null est
            // does not block it.
            if (itemUpdated.Contains("EligibilityStatusUid") || (est != null && !est.EligibilityStatus))
            {
                log.Add($"(!est.EligibilityStatus): {!est?.EligibilityStatus}", true);
                log.Add(" (itemUpdated.Contains( EligibilityStatusUid ) || est != null && !est.EligibilityStatus) - Returning", true);
                return;
            }

            ListEligibilityStatusFactory _EligibilityStatus = new ListEligibilityStatusFactory(eligibilityRequest.Context);
            // The status is looked up before the coverage check, so an unknown code returns
            // without the AccountInsurance query.
            var es = _EligibilityStatus.FindFirst("ANSICode={0}", ebiCode);
            log.Add($"({nameof(es)} == null): {es == null} - If Null - Returning", true);
            if (es == null)
                return;

            if (!PatientMatchesCoverageLevel(est, coverageLevelCode))
                return;

            log.Add($"es.EligibilityStatusUid {es.EligibilityStatusUid}", true);
            eligibilityRequest.EligibilityStatusUid = es.EligibilityStatusUid;
            itemUpdated.Add("EligibilityStatusUid");
        }

        /// <summary>
        /// Stores the in-network coinsurance from the first call only. Values below 1 are read as
        /// fractions and scaled to a percent: "0.2" becomes 20, while "20" and "1" stay as they
        /// are. The key is marked even when parsing fails, so a null stored there stays for the
        /// tracker's life.
        /// </summary>
        internal void InNetworkCoinsurance(string percent, WorkflowLog workflowLog)
        {
            var log = WorkflowLog.Create("EligibilityRequestBenefitTracker.InNetworkCoinsurance", workflowLog);
            log.Add($"{nameof(itemUpdated)}: {itemUpdated} - If contains {nameof(InNetworkCoinsurance)} Return", true);
            if (itemUpdated.Contains("InNetworkCoinsurance"))
                return;

            eligibilityRequest.InNetworkCoinsuranceNull = SafeConvertDecimal(percent);
            // The non-null property is read only after HasValue confirms a value is present.
            if (eligibilityRequest.InNetworkCoinsuranceNull.HasValue)
                if (eligibilityRequest.InNetworkCoinsurance < 1)
                    eligibilityRequest.InNetworkCoinsurance *= 100;

            itemUpdated.Add("InNetworkCoinsurance");
            log.Add($"eligibilityRequest.InNetworkCoinsurance  : {eligibilityRequest.InNetworkCoinsurance} ", true);
        }

        /// <summary>
        /// The tpq code selects which of three in-network amounts to set, and the first amount for
        /// each field wins. A null amount still marks its field. Any other tpq changes nothing but
        /// still logs the current values.
        /// </summary>
        internal void InPlanBenefit(string tpq, decimal? amount, WorkflowLog workflowLog)
        {
            var log = WorkflowLog.Create("EligibilityRequestBenefitTracker.InPlanBenefit", workflowLog);
            if (tpq == "24" && !itemUpdated.Contains("InNetworkMet"))
            {
                eligibilityRequest.InNetworkMetNull = amount;
                itemUpdated.Add("InNetworkMet");
            }
            else if (tpq == "29" && !itemUpdated.Contains("InNetworkRemaining"))
            {
                eligibilityRequest.InNetworkRemainingNull = amount;
                itemUpdated.Add("InNetworkRemaining");
            }
            else if (tpq == "23" && !itemUpdated.Contains("InNetworkDeductible"))
            {
                eligibilityRequest.InNetworkDeductibleNull = amount;
                itemUpdated.Add("InNetworkDeductible");
            }
            log.Add($"eligibilityRequest.InNetworkMetNull : {eligibilityRequest.InNetworkMetNull} ", true);
            log.Add($"eligibilityRequest.InNetworkRemainingNull : {eligibilityRequest.InNetworkRemainingNull} ", true);
            log.Add($"eligibilityRequest.InNetworkDeductibleNull : {eligibilityRequest.InNetworkDeductibleNull} ", true);
        }

        /// <summary>
        /// Follows the same rules as InNetworkCoinsurance for the out-of-network field: first call
        /// only, fractions below 1 scaled by 100, and the key marked even on a failed parse.
        /// </summary>
        internal void OutNetworkCoinsurance(string percent, WorkflowLog workflowLog)
        {
            var log = WorkflowLog.Create("EligibilityRequestBenefitTracker.OutNetworkCoinsurance", workflowLog);
            log.Add($"{nameof(itemUpdated)}: {itemUpdated} - If contains {nameof(OutNetworkCoinsurance)} - Return", true);
            if (itemUpdated.Contains("OutNetworkCoinsurance"))
                return;

            eligibilityRequest.OutNetworkCoinsuranceNull = SafeConvertDecimal(percent);
            if (eligibilityRequest.OutNetworkCoinsuranceNull.HasValue)
                if (eligibilityRequest.OutNetworkCoinsurance < 1)
                    eligibilityRequest.OutNetworkCoinsurance *= 100;

            log.Add($"eligibilityRequest.OutNetworkCoinsuranceNull: {eligibilityRequest.OutNetworkCoinsuranceNull}", true);
            itemUpdated.Add("OutNetworkCoinsurance");
        }

        /// <summary>
        /// Follows the same tpq selection and first-value rule as InPlanBenefit, using the three
        /// out-of-network fields, and writes no log entries.
        /// </summary>
        public void OutOfNetworkBenefit(string tpq, decimal? amount, WorkflowLog workflowLog)
        {
            var log = WorkflowLog.Create("EligibilityRequestBenefitTracker.OutOfNetworkBenefit", workflowLog);
            if (tpq == "24" && !itemUpdated.Contains("OutNetworkMet"))
            {
                eligibilityRequest.OutNetworkMetNull = amount;
                itemUpdated.Add("OutNetworkMet");
            }
            else if (tpq == "29" && !itemUpdated.Contains("OutNetworkRemaining"))
            {
                eligibilityRequest.OutNetworkRemainingNull = amount;
                itemUpdated.Add("OutNetworkRemaining");
            }
            else if (tpq == "23" && !itemUpdated.Contains("OutNetworkDeductible"))
            {
                eligibilityRequest.OutNetworkDeductibleNull = amount;
                itemUpdated.Add("OutNetworkDeductible");
            }
        }

        /// <summary>
        /// Returns null for null, empty or unparseable text, so callers never see a parse
        /// exception. decimal.TryParse uses the current culture, so separators like "1,5" parse
        /// differently across cultures. Whitespace-only text fails to parse and returns null.
        /// </summary>
        public decimal? SafeConvertDecimal(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            return decimal.TryParse(value, out var val) ? val : (decimal?)null;
        }
    }
}
