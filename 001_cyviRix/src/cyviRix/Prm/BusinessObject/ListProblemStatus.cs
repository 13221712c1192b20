/*
 * Maps a problem status row with an active flag, a duration type and a ResolvedProblemStatusUid,
 * which is held as a plain Guid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListProblemStatus : EntityObject
    {
        public bool ActiveStatus { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DurationTypes DurationType { get { return GetValue<DurationTypes>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ProblemStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ResolvedProblemStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The explicit numbers fix each member's underlying value: Acute is 0 and Undetermined is
        /// 1.
        /// </summary>
        public enum DurationTypes { Acute = 0, Undetermined = 1 }
    }
}
