/*
 * Holds one row of a claims report, tied to its eReportDetails by eReportDetailUid. The row names
 * the patient, superbill, carrier, payer and claim report status, and carries an error flag and a
 * description.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class eReportRows : EntityObject
    {
        public Guid ClaimReportStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid eReportDetailUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string errorDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// errorFlag is a string, not a bool, so its values are whatever text is stored.
        /// </summary>
        public string errorFlag { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid InsuranceCarrierUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid patientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string payerName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// providerUid is a string while the other Uid values are Guid, so it cannot be compared
        /// with a Guid key without parsing.
        /// </summary>
        public string providerUid { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid superbillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class eReportRowsFactory : ObjectFactory<eReportRows>
    {
        public eReportRowsFactory(ObjectContext context) : base(context) { }
    }
}
