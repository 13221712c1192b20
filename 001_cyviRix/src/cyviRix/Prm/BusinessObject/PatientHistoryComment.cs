/*
 * Holds one dated history comment with its active and inactive dates and its last-change stamp.
 * The factory only passes its ObjectContext to ObjectFactory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientHistoryComment : EntityObject
    {
        public Guid PatientHistoryCommentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public NeoDate ActiveDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public string Comment { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Both active and inactive dates are NeoDate, while LastModifiedDate is a plain DateTime.
        /// </summary>
        public NeoDate InactiveDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
    }

    public class PatientHistoryCommentFactory : ObjectFactory<PatientHistoryComment>
    {
        public PatientHistoryCommentFactory(ObjectContext context) : base(context) { }
    }
}
