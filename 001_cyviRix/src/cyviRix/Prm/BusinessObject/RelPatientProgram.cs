using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPatientProgram : EntityObject
    {
        public DateTime? ExpirationDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
    }
}
