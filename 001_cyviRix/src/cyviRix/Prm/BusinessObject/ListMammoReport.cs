/*
 * Exposes only the row's Guid key, which is read and written through the EntityObject base.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMammoReport : EntityObject
    {
        public Guid ListMammoReportUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
