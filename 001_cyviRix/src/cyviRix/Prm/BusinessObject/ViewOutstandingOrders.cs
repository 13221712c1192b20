/*
 * Holds one outstanding order with its own Uid, the patient's Uid, the order date and a
 * foreign-key index. The factory creates rows in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewOutstandingOrders : EntityObject
    {
        /// <summary>
        /// ForeignKeyIndex is an int; the rows here do not show what its values mean.
        /// </summary>
        public int ForeignKeyIndex { get { return GetValue<int>(); } set { SetValue(value); } }
        public NeoDate OrderDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ViewOutstandingOrdersFactory : ObjectFactory<ViewOutstandingOrders>
    {
        public ViewOutstandingOrdersFactory(ObjectContext context) : base(context) { }
    }
}
