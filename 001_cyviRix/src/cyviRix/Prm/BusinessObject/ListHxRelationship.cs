/*
 * Family history relationship list entry with a Guid key, a Name, the Guid of its degree of
 * relation and a flag for multiple use. The factory creates instances in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListHxRelationship : EntityObject
    {
        public bool AllowMultipleUsage { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// DegreeRelatedUid is a plain Guid with no related-object accessor, so callers must look
        /// up the degree row themselves.
        /// </summary>
        public Guid DegreeRelatedUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid HxRelationshipUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListHxRelationshipFactory : ObjectFactory<ListHxRelationship>
    {
        public ListHxRelationshipFactory(ObjectContext context) : base(context) { }
    }
}
