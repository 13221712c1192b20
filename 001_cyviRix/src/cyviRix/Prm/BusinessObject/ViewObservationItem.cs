/*
 * Holds one observation item row with its control type, order, label, name and Uid. The display
 * order can be read as int or as int?.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewObservationItem : EntityObject
    {
        public Guid ControlTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// Uses the key "DisplayOrder", the same stored value as DisplayOrder, but typed int?. Read
        /// this one when an item with no order must be told apart from order 0.
        /// </summary>
        public int? DisplayOrderNull { get { return GetValue<int?>("DisplayOrder"); } set { SetValue(value, "DisplayOrder"); } }
        public string LabelText { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ObservationItemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
