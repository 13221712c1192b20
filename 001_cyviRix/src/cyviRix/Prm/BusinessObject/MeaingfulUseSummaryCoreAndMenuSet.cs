/*
 * Maps a row that holds only its Guid key; unlike the classes beside it, no factory is declared
 * for it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MeaingfulUseSummaryCoreAndMenuSet : EntityObject
    {
        public Guid MeaingfulUseSummaryCoreAndMenuSetUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
