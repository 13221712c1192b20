using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitPlan : EntityObject
    {
        public const string CurrentEntityName = "VisitPlan";
    }
}
