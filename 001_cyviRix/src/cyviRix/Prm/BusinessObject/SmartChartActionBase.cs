using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class SmartChartActionBase : EntityObject
    {
        public Guid VisitSmartChartUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
