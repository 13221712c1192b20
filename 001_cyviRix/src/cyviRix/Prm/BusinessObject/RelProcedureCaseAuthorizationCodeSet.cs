/*
 * An entity whose only exposed member is its link to a ListProcedure, found through the
 * ProcedureUid column.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelProcedureCaseAuthorizationCodeSet : EntityObject
    {
        public ListProcedure Procedure { get { return GetRelatedObject<ListProcedure>("ProcedureUid"); } set { SetRelatedObject("ProcedureUid", value); } }
    }
}
