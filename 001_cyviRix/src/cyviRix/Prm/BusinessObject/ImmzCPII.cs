/*
 * Entity row that links a contraindication, an evidence of immunity, a reaction and a special
 * indication by their Uids, with a display order and an effective and expiration date. Every
 * property reads and writes through the EntityObject value store, and ImmzCPIIFactory creates and
 * finds these rows within a given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ImmzCPII : EntityObject
    {
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public DateTime EffectiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime ExpirationDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// The four links are plain Guid columns with no related-object accessors, so callers load
        /// the linked rows themselves.
        /// </summary>
        public Guid ImmzContraindicationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ImmzCPIIUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ImmzEvidenceOfImmunityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ImmzReactionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ImmzSpecialIndicationsUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ImmzCPIIFactory : ObjectFactory<ImmzCPII>
    {
        public ImmzCPIIFactory(ObjectContext context) : base(context) { }
    }
}
