/*
 * Holds one pharmacy's pricing and coverage result for a medication: quantity and days supply
 * priced, patient and plan pay amounts, deductible and out-of-pocket figures, drug and formulary
 * status, restrictions and alerts. Every amount is a string, not a number. The pharmacy appears
 * both as id, name and type strings and as a full PharmacyDto.
 */
using AppService.Core.Models.Common;

namespace AppService.Core.Models.Surescripts.PMBC
{
    public class PricingCoverageDto
    {
        public string PharmacyId { get; set; }

        public string PharmacyName { get; set; }

        public string PharmacyType { get; set; }

        public PharmacyDto Pharmacy { get; set; }

        public string QuantityPriced { get; set; }

        public string DaysSupplyPriced { get; set; }

        public string PatientPayAmount { get; set; }

        public string[] Restrictions { get; set; }

        public string DrugStatus { get; set; }

        public string FormularyStatus { get; set; }

        public string PriorAuthRequired { get; set; }

        public string PlanPayAmount { get; set; }

        public string OutOfPocketAppliedAmount { get; set; }

        public string OutOfPocketRemainingAmount { get; set; }

        public string DeductibleAppliedAmount { get; set; }

        public string DeductibleRemainingAmount { get; set; }

        public string[] CoverageAlerts { get; set; }
    }
}
