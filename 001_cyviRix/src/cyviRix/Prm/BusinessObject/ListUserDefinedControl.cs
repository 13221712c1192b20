/*
 * Defines one user-defined control: its label, name, properties text, type link, sort order and
 * inactive flag, and the group it belongs to through UserDefinedControlGroupUid. No factory is
 * declared.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListUserDefinedControl : EntityObject
    {
        public Guid ListUserDefinedControlUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ControlProperties { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// The type is looked up by the name "ControlTypeUid", which must stay equal to the Guid
        /// property below.
        /// </summary>
        public ListControlType ControlType { get { return GetRelatedObject<ListControlType>("ControlTypeUid"); } set { SetRelatedObject("ControlTypeUid", value); } }
        public Guid ControlTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Label { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public int SortOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// Ties the control to a ListUserDefinedControlGroup; ListReport also stores a value under
        /// this same property name.
        /// </summary>
        public Guid UserDefinedControlGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
