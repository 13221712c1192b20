/*
 * Launch context for the list editor control, with its factory. It records whether the New and
 * Modify actions are implemented and which find control behavior the context uses.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListEditorControlLaunchContext : EntityObject
    {
        public Guid ListEditorControlLaunchContextUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// NewImplemented and ModifyImplemented are independent flags, so a context can support
        /// either action, both or neither.
        /// </summary>
        public bool NewImplemented { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool ModifyImplemented { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid FindControlBehaviorUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListEditorControlLaunchContextFactory : ObjectFactory<ListEditorControlLaunchContext>
    {
        public ListEditorControlLaunchContextFactory(ObjectContext context) : base(context) { }
    }
}
