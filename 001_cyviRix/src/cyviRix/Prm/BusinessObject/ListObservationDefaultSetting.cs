/*
 * Maps an observation default setting row that holds an IsMetric flag and an XML_Setting string.
 * Each setting is tied to one ListObservationCustomUser through ObservationCustomUserUid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListObservationDefaultSetting : EntityObject
    {
        public Guid ListObservationDefaultSettingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsMetric { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// ObservationCustomUser and ObservationCustomUserUid rest on the same key column, so
        /// assigning either one repoints the setting to another custom user.
        /// </summary>
        public ListObservationCustomUser ObservationCustomUser { get { return GetRelatedObject<ListObservationCustomUser>("ObservationCustomUserUid"); } set { SetRelatedObject("ObservationCustomUserUid", value); } }
        public Guid ObservationCustomUserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string XML_Setting { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListObservationDefaultSettingFactory : ObjectFactory<ListObservationDefaultSetting>
    {
        public ListObservationDefaultSettingFactory(ObjectContext context) : base(context) { }
    }
}
