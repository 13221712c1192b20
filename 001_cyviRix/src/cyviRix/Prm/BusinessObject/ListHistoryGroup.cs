/*
 * History group list entry, with its factory. It holds a Name, question and answer headers, a
 * display order, integer class and display type IDs, a results type name, Inactive and UserDefined
 * markers, and a link to a default observation setting.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListHistoryGroup : EntityObject
    {
        public string AnswerHeader { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// ClassTypeID and DisplayTypeID are raw ints. No enum or range check is applied here.
        /// </summary>
        public int ClassTypeID { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DisplayTypeID { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// EffectiveDisplayOrder and EffectiveName are stored columns kept apart from DisplayOrder
        /// and Name. The class does not derive one pair from the other, so they can differ.
        /// </summary>
        public int EffectiveDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string EffectiveName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid HistoryGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Resolved by the "ObservationDefaultSettingUid" key. This class has no matching Guid
        /// property, so the raw key is only reachable through this relation.
        /// </summary>
        public ListObservationDefaultSetting ObservationDefaultSetting { get { return GetRelatedObject<ListObservationDefaultSetting>("ObservationDefaultSettingUid"); } set { SetRelatedObject("ObservationDefaultSettingUid", value); } }
        public string QuestionHeader { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// ResultsAQN holds a type name as text. Nothing here resolves or validates it.
        /// </summary>
        public string ResultsAQN { get { return GetValue<string>(); } set { SetValue(value); } }
        public int UserDefined { get { return GetValue<int>(); } set { SetValue(value); } }
    }

    public class ListHistoryGroupFactory : ObjectFactory<ListHistoryGroup>
    {
        public ListHistoryGroupFactory(ObjectContext context) : base(context) { }
    }
}
