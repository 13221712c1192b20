/*
 * Maps a row that pairs a procedure with a vaccine type. Each side is exposed both as its Guid key
 * column and as the object resolved through that column name (ListProcedure, ListTypeofVaccine).
 * The factory creates and queries the rows within an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelProcedureTypeofVaccine : EntityObject
    {
        public ListProcedure Procedure { get { return GetRelatedObject<ListProcedure>("ProcedureUid"); } set { SetRelatedObject("ProcedureUid", value); } }
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid TypeofVaccineUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListTypeofVaccine TypeofVaccine { get { return GetRelatedObject<ListTypeofVaccine>("TypeofVaccineUid"); } set { SetRelatedObject("TypeofVaccineUid", value); } }
    }

    public class RelProcedureTypeofVaccineFactory : ObjectFactory<RelProcedureTypeofVaccine>
    {
        public RelProcedureTypeofVaccineFactory(ObjectContext context) : base(context) { }
    }
}
