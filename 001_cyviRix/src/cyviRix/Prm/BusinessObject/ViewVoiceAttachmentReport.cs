using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewVoiceAttachmentReport : EntityObject
    {
    }

    public class ViewVoiceAttachmentReportFactory : ObjectFactory<ViewVoiceAttachmentReport>
    {
        public ViewVoiceAttachmentReportFactory(ObjectContext context) : base(context) { }
    }
}
