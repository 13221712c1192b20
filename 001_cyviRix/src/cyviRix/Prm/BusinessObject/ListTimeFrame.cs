/*
 * Describes a time frame with a name, a default value, a unit type, a date and a flag for using
 * the birth date, plus a factory that builds time frames in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListTimeFrame : EntityObject
    {
        public DateTime AddToDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public int DefaultValue { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid TimeFrameUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The unit is a plain int with no enum check here, so any integer can be stored.
        /// </summary>
        public int TimespanUnitType { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool UseBirthDate { get { return GetValue<bool>(); } set { SetValue(value); } }
    }

    public class ListTimeFrameFactory : ObjectFactory<ListTimeFrame>
    {
        public ListTimeFrameFactory(ObjectContext context) : base(context) { }
    }
}
