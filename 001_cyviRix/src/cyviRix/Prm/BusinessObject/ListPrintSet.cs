/*
 * Maps a print set row that exposes only its key, ListPrintSetUid. A factory creates and finds
 * such rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListPrintSet : EntityObject
    {
        public Guid ListPrintSetUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListPrintSetFactory : ObjectFactory<ListPrintSet>
    {
        public ListPrintSetFactory(ObjectContext context) : base(context) { }
    }
}
