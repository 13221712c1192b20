using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFormTitleVisit : EntityObject
    {
    }

    /// <summary>The entity map of ViewFormTitleVisit (its columns and key).</summary>
    public class ViewFormTitleVisitMap : EntityMap
    {
        public ViewFormTitleVisitMap() : base(typeof(ViewFormTitleVisit)) { }
    }
}
