/*
 * Holds one financial center row and turns its string merchant id into an int, logging a line and
 * giving 0 when the id cannot be parsed.
 */
using System;
using Neo.Core;
using Neo.Framework;
using cyviRix.Framework.Reporting;

namespace cyviRix.Prm.BusinessObject
{
    public class FinancialCenter : EntityObject
    {
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ChargeTicketSOUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ChargeTicketSPUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid FinancialCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MerchantId { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Resolved once by reflection; GetProperty returns null if no public property is named
        /// "FinancialCenterUid", so this string must follow any rename of that property.
        /// </summary>
        public static class Properties { public static readonly System.Reflection.PropertyInfo FinancialCenterUid = typeof(FinancialCenter).GetProperty("FinancialCenterUid"); }
        public Guid StatementModelUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>The merchant id as the card processor takes it (0 when the center has none or it is no number).</summary>
        public int MerchantId_ForCreditCardUse(WorkflowLog workflowLog)
        {
            int merchantId;
            // int.TryParse accepts surrounding spaces and a sign, so " 42 " gives 42, while "",
            // null, "42a" or a number beyond int range all fail and fall through to 0; the
            // null-conditional call skips logging when workflowLog is null.
            if (int.TryParse(MerchantId, out merchantId))
                return merchantId;
            workflowLog?.Add(string.Format("Financial center {0} has no valid merchant id", Name), true);
            return 0;
        }
    }

    public class FinancialCenterFactory : ObjectFactory<FinancialCenter>
    {
        public FinancialCenterFactory(ObjectContext context) : base(context) { }
    }
}
