/*
 * Abstract base holding the columns of a persistent note history row: grouping keys, the
 * current-row flag, an int sequence, active and inactive dates, and HTML note text tagged with a
 * data type.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class PatientPersistentNoteHistoryBase : EntityObject
    {
        public Guid PatientPersistentNoteHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime ActiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string DataTypeId { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid GroupingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime? InactiveDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public bool IsCurrentHistoryRow { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string NotesHTML { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PPDHGroupingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int Sequence { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// The DataTypeId property stays a string and does not use this enum, so any mapping
        /// between the two, such as ProblemStory with value 1, is done by callers.
        /// </summary>
        public enum DataTypeIds { NoteVerb = 0, ProblemStory = 1 }
    }
}
