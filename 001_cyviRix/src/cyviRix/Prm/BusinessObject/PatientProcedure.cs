using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientProcedure : EntityObject
    {
        public Guid PatientProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsProcessed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid ProcedureHistoryTermUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
