/*
 * Maps a deposit macro list row that exposes only its Guid key. The factory binds the type to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListDepositMacro : EntityObject
    {
        public Guid DepositMacroUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListDepositMacroFactory : ObjectFactory<ListDepositMacro>
    {
        public ListDepositMacroFactory(ObjectContext context) : base(context) { }
    }
}
