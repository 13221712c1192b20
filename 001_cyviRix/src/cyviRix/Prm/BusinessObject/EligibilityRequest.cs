/*
 * Entity for one eligibility request for a patient, provider and insurance plan on a date of
 * service. It holds the outcome: copays; in- and out-of-network coinsurance, deductible, met and
 * remaining amounts; the X12 response text; the transmission status; and any error. Several values
 * are reached through a property ending in Null that passes the stored name explicitly to GetValue
 * and SetValue. Some of these also have a plain property beside them.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class EligibilityRequest : EntityObject
    {
        /// <summary>
        /// CopayOtherNull is the only accessor for CopayOther; it has no plain property beside it.
        /// </summary>
        public decimal? CopayOtherNull { get { return GetValue<decimal?>("CopayOther"); } set { SetValue(value, "CopayOther"); } }
        public decimal? CopayPrimary { get { return GetValue<decimal?>(); } set { SetValue(value); } }
        /// <summary>
        /// Both are decimal?, and CopayPrimaryNull passes the name "CopayPrimary" explicitly;
        /// CopaySpecialistNull does the same for its pair.
        /// </summary>
        public decimal? CopayPrimaryNull { get { return GetValue<decimal?>("CopayPrimary"); } set { SetValue(value, "CopayPrimary"); } }
        public decimal? CopaySpecialist { get { return GetValue<decimal?>(); } set { SetValue(value); } }
        public decimal? CopaySpecialistNull { get { return GetValue<decimal?>("CopaySpecialist"); } set { SetValue(value, "CopaySpecialist"); } }
        public DateTime DateOfService { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid EligibilityRequestUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid EligibilityStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Error { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// InNetworkCoinsurance is typed int, while InNetworkCoinsuranceNull reads the name
        /// "InNetworkCoinsurance" as decimal?, which allows null and fractions;
        /// OutNetworkCoinsurance has the same pair.
        /// </summary>
        public int InNetworkCoinsurance { get { return GetValue<int>(); } set { SetValue(value); } }
        public decimal? InNetworkCoinsuranceNull { get { return GetValue<decimal?>("InNetworkCoinsurance"); } set { SetValue(value, "InNetworkCoinsurance"); } }
        /// <summary>
        /// Deductible, met and remaining amounts have only nullable accessors, so an unset amount
        /// can read as null rather than 0.
        /// </summary>
        public decimal? InNetworkDeductibleNull { get { return GetValue<decimal?>("InNetworkDeductible"); } set { SetValue(value, "InNetworkDeductible"); } }
        public decimal? InNetworkMetNull { get { return GetValue<decimal?>("InNetworkMet"); } set { SetValue(value, "InNetworkMet"); } }
        public decimal? InNetworkRemainingNull { get { return GetValue<decimal?>("InNetworkRemaining"); } set { SetValue(value, "InNetworkRemaining"); } }
        public bool MainAccountOnly { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int OutNetworkCoinsurance { get { return GetValue<int>(); } set { SetValue(value); } }
        public decimal? OutNetworkCoinsuranceNull { get { return GetValue<decimal?>("OutNetworkCoinsurance"); } set { SetValue(value, "OutNetworkCoinsurance"); } }
        public decimal? OutNetworkDeductibleNull { get { return GetValue<decimal?>("OutNetworkDeductible"); } set { SetValue(value, "OutNetworkDeductible"); } }
        public decimal? OutNetworkMetNull { get { return GetValue<decimal?>("OutNetworkMet"); } set { SetValue(value, "OutNetworkMet"); } }
        public decimal? OutNetworkRemainingNull { get { return GetValue<decimal?>("OutNetworkRemaining"); } set { SetValue(value, "OutNetworkRemaining"); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PersonInsurancePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime RequestDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string RequestType { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ResponseX12 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string TransmissionStatus { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class EligibilityRequestFactory : ObjectFactory<EligibilityRequest>
    {
        public EligibilityRequestFactory(ObjectContext context) : base(context) { }
    }
}
