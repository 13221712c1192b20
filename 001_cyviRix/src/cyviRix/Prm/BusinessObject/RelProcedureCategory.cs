/*
 * Maps a row that pairs a procedure category key with a procedure key and has a key of its own.
 * Procedure and ProcedureUid both go through the ProcedureUid column name, so they describe one
 * link. The factory creates and queries these rows within an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelProcedureCategory : EntityObject
    {
        public Guid RelProcedureCategoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProcedureCategoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// ProcedureUid holds the raw key and this property holds the ListProcedure it points to;
        /// both name the same column.
        /// </summary>
        public ListProcedure Procedure { get { return GetRelatedObject<ListProcedure>("ProcedureUid"); } set { SetRelatedObject("ProcedureUid", value); } }
    }

    public class RelProcedureCategoryFactory : ObjectFactory<RelProcedureCategory>
    {
        public RelProcedureCategoryFactory(ObjectContext context) : base(context) { }
    }
}
