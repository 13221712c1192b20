using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class UnlinkedDocument : EntityObject
    {
        public Guid MessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RejectedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class UnlinkedDocumentFactory : ObjectFactory<UnlinkedDocument>
    {
        public UnlinkedDocumentFactory(ObjectContext context) : base(context) { }
    }
}
