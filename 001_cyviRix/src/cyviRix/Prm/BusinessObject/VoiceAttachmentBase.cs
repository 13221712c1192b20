/*
 * Abstract base for a voice recording tied to an Attachment. It holds the dates the recording was
 * recorded, sent, received and merged, who recorded it, its transcription flags and an id string,
 * all stored through the EntityObject base.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class VoiceAttachmentBase : EntityObject
    {
        public Guid AttachmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The four dates are non-nullable DateTime, so none of them can be read as null.
        /// </summary>
        public DateTime DateMerged { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime DateReceived { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime DateRecorded { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime DateSent { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string DictationToTranscribedId { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool InNoteDictation { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool ReadyToTranscribe { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid RecordedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Attachment and AttachmentUid share the key name AttachmentUid, so setting either one
        /// goes through that key.
        /// </summary>
        public Attachment Attachment { get { return GetRelatedObject<Attachment>("AttachmentUid"); } set { SetRelatedObject("AttachmentUid", value); } }
    }
}
