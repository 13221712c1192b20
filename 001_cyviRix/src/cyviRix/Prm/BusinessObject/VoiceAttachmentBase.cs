using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class VoiceAttachmentBase : EntityObject
    {
        public DateTime DateSent { get { return GetValue<DateTime>(); } set { SetValue(value); } }
    }
}
