/*
 * Link entity that pairs an add-in with an add-in type by their two Guid keys.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelAddInType : EntityObject
    {
        public Guid AddInTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AddInUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
