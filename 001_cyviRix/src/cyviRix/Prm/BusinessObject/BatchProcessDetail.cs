/*
 * Maps one detail line of a batch process: the parent BatchProcess reached through
 * BatchProcessUid, detail and intermediate XML, error text, a Selected flag, the last modifier and
 * two further keys, Uid and Uid2. A factory creates and loads details in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class BatchProcessDetail : EntityObject
    {
        /// <summary>
        /// Resolves the parent through BatchProcessUid; assigning a BatchProcess writes that key.
        /// </summary>
        public BatchProcess BatchProcess { get { return GetRelatedObject<BatchProcess>("BatchProcessUid"); } set { SetRelatedObject("BatchProcessUid", value); } }
        public Guid BatchProcessDetailUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid BatchProcessUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string DetailXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Error { get { return GetValue<string>(); } set { SetValue(value); } }
        public string IntermediateXml { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Selected { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid Uid2 { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class BatchProcessDetailFactory : ObjectFactory<BatchProcessDetail>
    {
        public BatchProcessDetailFactory(ObjectContext context) : base(context) { }
    }
}
