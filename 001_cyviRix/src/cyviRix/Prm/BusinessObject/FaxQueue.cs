/*
 * Holds one queued fax: recipient, number, cover sheet, patient, visit and user keys, and message
 * text and parameters, plus a factory bound to an object context.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class FaxQueue : EntityObject
    {
        /// <summary>
        /// FaxCoverSheetUid is a bare key here; the cover sheet object itself is reached through
        /// FaxCoverSheetItem.FaxCoverSheet, which uses the same key name.
        /// </summary>
        public Guid FaxCoverSheetUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string FaxNumber { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid FaxQueueUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string FaxReceipientName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FaxType { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Parameters { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// SequentialNumber is a stored int, and nothing in this class assigns or increments it.
        /// </summary>
        public int SequentialNumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid UserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Message { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Parameters and Parameters2 are two separate stored strings, and nothing in this class
        /// splits or joins them.
        /// </summary>
        public string Parameters2 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Subject { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class FaxQueueFactory : ObjectFactory<FaxQueue>
    {
        public FaxQueueFactory(ObjectContext context) : base(context) { }
    }
}
