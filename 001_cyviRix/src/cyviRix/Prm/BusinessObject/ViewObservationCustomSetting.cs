/*
 * Holds one custom observation setting: a display order for a given observation item. The factory
 * creates rows in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewObservationCustomSetting : EntityObject
    {
        /// <summary>
        /// DisplayOrder is a plain int here, while ViewObservationItem also has a nullable accessor
        /// for its order.
        /// </summary>
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid ObservationItemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ViewObservationCustomSettingFactory : ObjectFactory<ViewObservationCustomSetting>
    {
        public ViewObservationCustomSettingFactory(ObjectContext context) : base(context) { }
    }
}
