/*
 * Abstract base for VisitComment that declares only the LastModifiedDate column, read and written
 * through GetValue and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class VisitCommentBase : EntityObject
    {
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
    }
}
