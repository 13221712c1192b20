/*
 * Groups charge ticket diagnoses; its collection lists the RelChargeTicketDiagnosis rows whose
 * RelChargeTicketCategoryDiagnosisUid column refers to this row.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelChargeTicketCategoryDiagnosis : EntityObject
    {
        public Guid ChargeTicketDiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public IEntityObjectList<RelChargeTicketDiagnosis> RelChargeTicketDiagnosisRelChargeTicketCategoryDiagnosis { get { return GetRelatedObjects<RelChargeTicketDiagnosis>("RelChargeTicketCategoryDiagnosisUid"); } }
    }
}
