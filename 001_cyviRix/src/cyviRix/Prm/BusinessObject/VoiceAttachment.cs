/*
 * VoiceAttachment adds nothing to VoiceAttachmentBase, and VoiceAttachmentFactory binds the
 * ObjectFactory base to an ObjectContext for it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VoiceAttachment : VoiceAttachmentBase
    {
    }

    public class VoiceAttachmentFactory : ObjectFactory<VoiceAttachment>
    {
        public VoiceAttachmentFactory(ObjectContext context) : base(context) { }
    }
}
