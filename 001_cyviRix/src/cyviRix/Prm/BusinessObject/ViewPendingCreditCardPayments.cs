/*
 * Maps one row of a pending credit card payments view to typed properties, each read and write
 * going through the EntityObject value store. The factory runs lookups of these rows within a
 * given ObjectContext. Amounts are whole ints, and TxDateTime is the only nullable column, so a
 * row with no transaction time reads as null.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewPendingCreditCardPayments : EntityObject
    {
        public Guid AccountResponsiblePartyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string FirstName { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsPartialApproval { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string LastName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// PaymentAmount and ResponseAuthorizedAmount are plain ints. A comparison such as 5000
        /// against 3000 is done in whole units, with no currency scaling in this class.
        /// </summary>
        public int PaymentAmount { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int ResponseAuthorizedAmount { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid ResponsiblePartyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int SourceOfPayment { get { return GetValue<int>(); } set { SetValue(value); } }
        public DateTime? TxDateTime { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public int TxID { get { return GetValue<int>(); } set { SetValue(value); } }
    }

    public class ViewPendingCreditCardPaymentsFactory : ObjectFactory<ViewPendingCreditCardPayments>
    {
        public ViewPendingCreditCardPaymentsFactory(ObjectContext context) : base(context) { }
    }
}
