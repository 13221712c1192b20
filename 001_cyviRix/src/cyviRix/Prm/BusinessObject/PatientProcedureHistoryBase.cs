/*
 * Declares the stored fields of a procedure history row, each property mapping to one named value
 * through GetValue and SetValue on the entity base. NegationReason resolves a ListMisc through its
 * key, and PerformTimeFrame keeps a TimeFrame as a string. Being abstract, it is instantiated as
 * PatientProcedureHistory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class PatientProcedureHistoryBase : EntityObject
    {
        public Guid PatientProcedureHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime ActiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string FullDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid GroupingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid HistoryGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Keyed by the same field name as NegationReasonUid below, so both describe one link.
        /// </summary>
        public ListMisc NegationReason { get { return GetRelatedObject<ListMisc>("NegationReasonUid"); } set { SetRelatedObject("NegationReasonUid", value); } }
        public Guid NegationReasonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The setter stores the string from TimeFrame.XmlOf; the getter rebuilds a TimeFrame with
        /// TimeFrame.Of, also passing this entity.
        /// </summary>
        public TimeFrame PerformTimeFrame { get { return TimeFrame.Of(this, GetValue<string>()); } set { SetValue(TimeFrame.XmlOf(value)); } }
        public string ShortDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string TermName { get { return GetValue<string>(); } set { SetValue(value); } }
        public int Sequence { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool IsCurrentHistoryRow { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// String names equal to three of the property names above, for code that must refer to
        /// those fields by name.
        /// </summary>
        public static class FieldNames { public const string FullDescription = "FullDescription"; public const string Notes = "Notes"; public const string PerformTimeFrame = "PerformTimeFrame"; }
    }
}
