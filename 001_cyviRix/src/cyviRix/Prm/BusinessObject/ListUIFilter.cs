/*
 * Describes a saved UI filter with its data text, name, type, UI configuration, last modifier and
 * security flags, plus the user links that hang off it; no factory is declared.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListUIFilter : EntityObject
    {
        public bool AllowMaintenance { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Data { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool HasSecurity { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// User links are gathered on "UIFilterUid", the same name as this filter's own key
        /// property.
        /// </summary>
        public IEntityObjectList<RelUIFilterUserPRM> RelUIFilterUserPRMUIFilter { get { return GetRelatedObjects<RelUIFilterUserPRM>("UIFilterUid"); } }
        /// <summary>
        /// Unlike the other keys here, this one is nullable, so it can hold null where they cannot.
        /// </summary>
        public Guid? RestrictedToUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public Guid UIConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UIFilterTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UIFilterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
