/*
 * One diagnosis in a charge ticket category, holding a Code10 code, a Code9 code and a
 * description, plus the RelChargeTicketCategoryDiagnosisUid key it is grouped under.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelChargeTicketDiagnosis : EntityObject
    {
        public string Code10 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Code9 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CodeDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid RelChargeTicketCategoryDiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
