using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class SurveyAttachment : EntityObject
    {
    }

    public class SurveyAttachmentFactory : ObjectFactory<SurveyAttachment>
    {
        public SurveyAttachmentFactory(ObjectContext context) : base(context) { }
    }
}
