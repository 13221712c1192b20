/*
 * Maps a general list row that carries a ListType string, a name, a value in Val, a display order,
 * an external identifier and an inactive flag. ListProcedure points at one of these rows through
 * ProcedureGroupUid and uses it as its procedure group.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMisc : EntityObject
    {
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string ListType { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid MiscUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Val { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListMiscFactory : ObjectFactory<ListMisc>
    {
        public ListMiscFactory(ObjectContext context) : base(context) { }
    }
}
