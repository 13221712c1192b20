using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class StatementBatchDetailBase : EntityObject
    {
        public string AccessCode { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
