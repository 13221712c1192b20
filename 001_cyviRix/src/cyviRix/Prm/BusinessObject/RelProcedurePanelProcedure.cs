/*
 * An entity row that places a ListProcedure, found through ProcedureUid, at an integer
 * DisplayOrder.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelProcedurePanelProcedure : EntityObject
    {
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public ListProcedure Procedure { get { return GetRelatedObject<ListProcedure>("ProcedureUid"); } set { SetRelatedObject("ProcedureUid", value); } }
    }
}
