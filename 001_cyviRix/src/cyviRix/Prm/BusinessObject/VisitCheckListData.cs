/*
 * Stores a checklist data string for a visit and links it to a UIConfiguration, with every
 * property going through GetValue and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitCheckListData : EntityObject
    {
        public Guid VisitCheckListDataUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Data { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid UIConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Uses the same UIConfigurationUid column as the Guid property above, so the two always
        /// name the same configuration.
        /// </summary>
        public UIConfiguration UIConfiguration { get { return GetRelatedObject<UIConfiguration>("UIConfigurationUid"); } set { SetRelatedObject("UIConfigurationUid", value); } }
    }
}
