/*
 * Exposes only the Guid key of a state row, and declares no factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListState : EntityObject
    {
        public Guid ListStateUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
