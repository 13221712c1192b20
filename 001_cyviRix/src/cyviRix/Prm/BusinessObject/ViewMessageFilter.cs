/*
 * Holds one row for filtering messages. It carries the message's type, subtype and urgency,
 * completion and read state, dates, and patient details. Most columns are non-nullable. Two
 * columns are reached only through nullable accessors that name their stored key.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewMessageFilter : EntityObject
    {
        public DateTime ApproveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public NeoDate Birthdate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public Guid CompletedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// CreatedDateTime is a nullable DateTime in its own right. ApproveDate and
        /// LastModifiedDate are not nullable.
        /// </summary>
        public DateTime? CreatedDateTime { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        /// <summary>
        /// DateCompletedNull stores its value under the key "DateCompleted". No non-nullable
        /// accessor for that key is declared here, so this int? is the only way to read it. Null
        /// means no completion value is stored.
        /// </summary>
        public int? DateCompletedNull { get { return GetValue<int?>("DateCompleted"); } set { SetValue(value, "DateCompleted"); } }
        public NeoDate DateToBeCompleted { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public string Header { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// IsCompleted is a bool kept apart from DateCompleted. Both must be set for the two to
        /// agree.
        /// </summary>
        public bool IsCompleted { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid LastReadByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int MedicalRecordNumber { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// MessageSubType and MessageType are ints. Each has a Uid partner below, and the two must
        /// name the same record.
        /// </summary>
        public int MessageSubType { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid MessageSubTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int MessageType { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid MessageTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid MessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MessageUrgency { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// MessageUrgencyColorNull uses the key "MessageUrgencyColor" in the same way as
        /// DateCompletedNull. It reads null when no colour is stored.
        /// </summary>
        public int? MessageUrgencyColorNull { get { return GetValue<int?>("MessageUrgencyColor"); } set { SetValue(value, "MessageUrgencyColor"); } }
        public Guid MessageUrgencyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Patient { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// PatientGenderANSICode holds a gender code as a string.
        /// </summary>
        public string PatientGenderANSICode { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Result { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Strikeout { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
