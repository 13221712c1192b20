using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientDXHistory : EntityObject
    {
        public Guid PatientDXHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Code10 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Code9 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CodeDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsProcessed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime RecordDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime? RecordDateTimeNull { get { return GetValue<DateTime?>("RecordDateTime"); } set { SetValue(value, "RecordDateTime"); } }
    }
}
