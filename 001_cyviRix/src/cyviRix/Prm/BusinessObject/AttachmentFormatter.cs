using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AttachmentFormatter : EntityObject
    {
    }

    public class AttachmentFormatterFactory : ObjectFactory<AttachmentFormatter>
    {
        public AttachmentFormatterFactory(ObjectContext context) : base(context) { }
    }
}
