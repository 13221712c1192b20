/*
 * An abstract row that ties a person to a service site, with an inactive state and a last-modified
 * date. Its subclasses inherit every column.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class RelServiceSitePersonWebBase : EntityObject
    {
        public Inactives Inactive { get { return GetValue<Inactives>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The numeric values are what the column stores: 0 means Active and 1 means Inactive.
        /// Renumbering them would change how existing rows read.
        /// </summary>
        public enum Inactives { Active = 0, Inactive = 1 }
    }
}
