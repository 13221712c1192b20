/*
 * Gives smart chart action entities their data string, type, key, visit smart chart link and
 * status columns.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class SmartChartActionBase : EntityObject
    {
        public string Data { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid SmartChartActionTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SmartChartActionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Statuss Status { get { return GetValue<Statuss>(); } set { SetValue(value); } }
        public Guid VisitSmartChartUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The Status bits combine: 3 means both Applied and Changed, and 0 has no named member.
        /// </summary>
        [Flags] public enum Statuss { Applied = 1, Changed = 2 }
    }
}
