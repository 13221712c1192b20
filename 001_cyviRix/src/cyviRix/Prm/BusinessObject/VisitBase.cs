using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class VisitBase : EntityObject
    {
        public string RelatedEntityObjects { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
