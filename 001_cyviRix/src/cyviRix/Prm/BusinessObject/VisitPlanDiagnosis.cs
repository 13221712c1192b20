using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitPlanDiagnosis : EntityObject
    {
        public string DataXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool Exclude { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid VisitDiagnosisUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
