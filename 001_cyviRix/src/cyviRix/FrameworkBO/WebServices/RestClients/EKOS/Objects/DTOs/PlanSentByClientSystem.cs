/*
 * Flat record for an insurance plan with no logic of its own. It holds a name, remote plan and
 * carrier ids, carrier class, mailing address, EDI ids and a set of boolean flags. It also holds
 * phone details, corrected-claim and appeals addresses with same-as-address flags, integer limits,
 * website and remote audit fields.
 */
using System;

namespace cyviRix.FrameworkBO.WebServices.RestClients.EKOS.Objects.DTOs
{
    public class PlanSentByClientSystem
    {
        public string MessageID { get; set; }
        public string Name { get; set; }
        public string RemoteClientInsurancePlanID { get; set; }
        public string Carrier { get; set; }
        public string RemoteCarrierID { get; set; }
        public string CarrierClass { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string EDIBillingID { get; set; }
        public string EDIEligibilityID { get; set; }
        public bool IsPartA { get; set; }
        public bool IsPartB { get; set; }
        public bool IsWC { get; set; }
        public bool IsMedicare { get; set; }
        public bool IsMedicaid { get; set; }
        public bool IsBCBS { get; set; }
        public bool IsLocalPlan { get; set; }
        /// <summary>
        /// A single string rather than a collection, so any list format is whatever the caller
        /// encodes into it.
        /// </summary>
        public string SupportedStateList { get; set; }
        public string PhoneNumber { get; set; }
        public string PhoneTypeName { get; set; }
        public string CorrectedClaimAdd { get; set; }
        /// <summary>
        /// Sits next to CorrectedClaimAdd, but nothing here keeps the two consistent; a caller can
        /// set both.
        /// </summary>
        public bool CorrectedAddSameAsAdd { get; set; }
        public string AppealsAdd { get; set; }
        public bool AppealsAddSameAsAdd { get; set; }
        /// <summary>
        /// These ints default to 0 when unset, so a zero cannot be told apart from a missing value.
        /// </summary>
        public int TimelyFilingLimit { get; set; }
        public int TimeToPay { get; set; }
        public int AppealLimit { get; set; }
        public string Website { get; set; }
        public bool Calling { get; set; }
        public bool Pending { get; set; }
        public DateTime? RemoteCreatedOn { get; set; }
        public DateTime? RemoteUpdatedOn { get; set; }
        public string RemoteRevisionNumber { get; set; }
        public string RemoteUserID { get; set; }
    }
}
