/*
 * Gives the shared columns of an outbound transmission: what it is about (patient, provider, site,
 * foreign object), the message and control XML, and its queue state of status, timestamps, attempt
 * count and next attempt time. Being abstract, it is used through a concrete subclass.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class TransmissionOutboundBase : EntityObject
    {
        public string Description { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime EnqueuedTimestamp { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid ForeignObjectUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Column name of ForeignObjectUid, for queries that find the transmissions of one object.
        /// </summary>
        public const string ForeignObjectUidColumn = "ForeignObjectUid";
        public string LastError { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime NextSendAttempt { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public int NumberOfTransmissionAttempts { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string RawMessage { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Statuss Status { get { return GetValue<Statuss>(); } set { SetValue(value); } }
        public string TransmissionControlXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid TransmissionOutboundUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string TransmissionType { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Status values are stored as their numbers, so each explicit number here must stay as it
        /// is; default(Statuss) is _0, not Queued.
        /// </summary>
        public enum Statuss { Queued = 1, Error = 2, Canceled = 3, PendingSignature = 4, PendingApproval = 5, _500 = 500, _0 = 0, TransmissionOutput_FailedWithInvalidDataError_Invalid_Failed = 6, TransmissionOutput_OutGoing_New = 7 }
    }
}
