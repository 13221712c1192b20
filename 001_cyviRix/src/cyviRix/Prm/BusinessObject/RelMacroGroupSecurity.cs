using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelMacroGroupSecurity : EntityObject
    {
        public Guid UserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
