/*
 * Holds one patient history answer together with its question and history group. Some columns can
 * be read both as plain values and as nullable values. Each nullable accessor names the same
 * stored key as its plain partner.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewPatientHistory : EntityObject
    {
        /// <summary>
        /// ActiveDate and InactiveDate are non-nullable DateTime values.
        /// </summary>
        public DateTime ActiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string AnswerName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string HistoryGroup { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid HistoryGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime InactiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// IsActive is an int, not a bool. Filters must compare it numerically.
        /// </summary>
        public int IsActive { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime OriginCreateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Shares the "OriginCreateTime" key with the property above, typed DateTime?. It reads
        /// null when no creation time is stored.
        /// </summary>
        public DateTime? OriginCreateTimeNull { get { return GetValue<DateTime?>("OriginCreateTime"); } set { SetValue(value, "OriginCreateTime"); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int QuestionDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// Shares the "QuestionDisplayOrder" key, typed int?. This tells an unordered question
        /// apart from order 0.
        /// </summary>
        public int? QuestionDisplayOrderNull { get { return GetValue<int?>("QuestionDisplayOrder"); } set { SetValue(value, "QuestionDisplayOrder"); } }
        public string QuestionName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid QuestionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
