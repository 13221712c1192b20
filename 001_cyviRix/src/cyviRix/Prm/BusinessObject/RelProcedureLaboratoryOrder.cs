/*
 * Maps a row that joins a procedure to a laboratory order, with a key of its own. Both foreign
 * keys are exposed twice: as raw Guid columns, and as the ListLaboratoryOrder and ListProcedure
 * objects resolved through those same column names. The factory builds and queries these rows in a
 * given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelProcedureLaboratoryOrder : EntityObject
    {
        public Guid RelProcedureLaboratoryOrderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid LaboratoryOrderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListLaboratoryOrder LaboratoryOrder { get { return GetRelatedObject<ListLaboratoryOrder>("LaboratoryOrderUid"); } set { SetRelatedObject("LaboratoryOrderUid", value); } }
        public ListProcedure Procedure { get { return GetRelatedObject<ListProcedure>("ProcedureUid"); } set { SetRelatedObject("ProcedureUid", value); } }
    }

    public class RelProcedureLaboratoryOrderFactory : ObjectFactory<RelProcedureLaboratoryOrder>
    {
        public RelProcedureLaboratoryOrderFactory(ObjectContext context) : base(context) { }
    }
}
