/*
 * Keys a VitalMinMax row by its own Uid and an ObservationItemUid, stored through the EntityObject
 * base, with a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A vital's reference range row, read by observation item.</summary>
    public class VitalMinMax : EntityObject
    {
        public Guid VitalMinMaxUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ObservationItemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class VitalMinMaxFactory : ObjectFactory<VitalMinMax>
    {
        public VitalMinMaxFactory(ObjectContext context) : base(context) { }
    }
}
