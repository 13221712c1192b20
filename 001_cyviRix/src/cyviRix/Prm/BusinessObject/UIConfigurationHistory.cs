/*
 * Records one saved version of a UI configuration: a sequence number, a grouping key, a published
 * flag, who changed it last and a data type key. The version's text is kept in a separate
 * UIConfigurationHistoryData row reached by key, and the configuration itself is reached through
 * UIConfigurationUid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class UIConfigurationHistory : EntityObject
    {
        public Guid GroupingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsPublished { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int Sequence { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid UIConfigurationDataTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Setting this writes UIConfigurationHistoryDataUid, the key by which the related data row
        /// is looked up.
        /// </summary>
        public UIConfigurationHistoryData UIConfigurationHistoryData { get { return GetRelatedObject<UIConfigurationHistoryData>("UIConfigurationHistoryDataUid"); } set { SetRelatedObject("UIConfigurationHistoryDataUid", value); } }
        public Guid UIConfigurationHistoryDataUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UIConfigurationHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UIConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public UIConfiguration UIConfiguration { get { return GetRelatedObject<UIConfiguration>("UIConfigurationUid"); } set { SetRelatedObject("UIConfigurationUid", value); } }
    }
}
