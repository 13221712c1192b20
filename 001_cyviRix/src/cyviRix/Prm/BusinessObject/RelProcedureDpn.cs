/*
 * Maps a row that ties a procedure key to a DPN group, with a flag for resulting procedures.
 * DpnGroup is reached as an object through DpnGroupUid, while ProcedureUid stays a raw key with no
 * object view here.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelProcedureDpn : EntityObject
    {
        public ListDpnGroup DpnGroup { get { return GetRelatedObject<ListDpnGroup>("DpnGroupUid"); } set { SetRelatedObject("DpnGroupUid", value); } }
        public Guid DpnGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool ForResultingProcedures { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelProcedureDpnFactory : ObjectFactory<RelProcedureDpn>
    {
        public RelProcedureDpnFactory(ObjectContext context) : base(context) { }
    }
}
