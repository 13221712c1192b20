/*
 * A named charge ticket category with an optional color, keyed by Uid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelChargeTicketCategorySO : EntityObject
    {
        public string CategoryName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ChargeTicketUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Reads and writes the column named Color, which is passed explicitly because it differs
        /// from the property name; the int? type lets the value be null.
        /// </summary>
        public int? ColorNull { get { return GetValue<int?>("Color"); } set { SetValue(value, "Color"); } }

        public Guid Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
