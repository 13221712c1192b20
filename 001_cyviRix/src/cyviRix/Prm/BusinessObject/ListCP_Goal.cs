/*
 * Maps a care plan goal row. Besides its own key, it holds an optional CP_GoalUid, a goal value
 * string, an optional observation item Guid, an int Operator and two double values. This type has
 * no factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListCP_Goal : EntityObject
    {
        public Guid ListCP_GoalUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable and separate from the row's own ListCP_GoalUid key.
        /// </summary>
        public Guid? CP_GoalUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public string GoalValue { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid? ObservationItemUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public int Operator { get { return GetValue<int>(); } set { SetValue(value); } }
        public double Value1 { get { return GetValue<double>(); } set { SetValue(value); } }
        public double Value2 { get { return GetValue<double>(); } set { SetValue(value); } }
    }
}
