using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelChargeTicketCategoryDiagnosis : EntityObject
    {
        public Guid ChargeTicketDiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public RelChargeTicketCategoryDiagnosis RelChargeTicketDiagnosisRelChargeTicketCategoryDiagnosis { get { return GetRelatedObject<RelChargeTicketCategoryDiagnosis>("RelChargeTicketDiagnosisRelChargeTicketCategoryDiagnosisUid"); } set { SetRelatedObject("RelChargeTicketDiagnosisRelChargeTicketCategoryDiagnosisUid", value); } }
    }
}
