/*
 * Maps one answered question inside a patient history. It links the parent PatientHistory and the
 * ListQuestion, and stores the answer and the display order. All values are column pass-throughs.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientHistoryDetail : EntityObject
    {
        public Guid PatientHistoryDetailUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// AnswerName sits next to AnswerUid, and QuestionName next to QuestionUid, as separate
        /// columns, so setting a Uid does not update its name.
        /// </summary>
        public string AnswerName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid AnswerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Denies { get { return GetValue<bool>(); } set { SetValue(value); } }
        public PatientHistory PatientHistory { get { return GetRelatedObject<PatientHistory>("PatientHistoryUid"); } set { SetRelatedObject("PatientHistoryUid", value); } }
        public Guid PatientHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListQuestion Question { get { return GetRelatedObject<ListQuestion>("QuestionUid"); } set { SetRelatedObject("QuestionUid", value); } }
        public int QuestionDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// This reads the QuestionDisplayOrder column by name as int?, so an unset order comes back
        /// as null.
        /// </summary>
        public int? QuestionDisplayOrderNull { get { return GetValue<int?>("QuestionDisplayOrder"); } set { SetValue(value, "QuestionDisplayOrder"); } }
        public string QuestionName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid QuestionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime RecordDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// This reads the same RecordDateTime column by name as DateTime?.
        /// </summary>
        public DateTime? RecordDateTimeNull { get { return GetValue<DateTime?>("RecordDateTime"); } set { SetValue(value, "RecordDateTime"); } }
        /// <summary>
        /// The entity name as a constant, equal to the class name.
        /// </summary>
        public const string CurrentEntityName = "PatientHistoryDetail";
    }

    public class PatientHistoryDetailFactory : ObjectFactory<PatientHistoryDetail>
    {
        public PatientHistoryDetailFactory(ObjectContext context) : base(context) { }
    }
}
