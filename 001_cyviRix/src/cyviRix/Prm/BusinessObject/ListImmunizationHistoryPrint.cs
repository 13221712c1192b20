/*
 * Exposes only the row's Guid key, which is stored and read through the EntityObject base.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListImmunizationHistoryPrint : EntityObject
    {
        public Guid ListImmunizationHistoryPrintUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
