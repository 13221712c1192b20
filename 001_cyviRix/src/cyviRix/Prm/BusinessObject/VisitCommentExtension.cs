/*
 * Keeps a confidential note for a visit in a row of its own, linked by VisitUid.
 * VisitCommentExtensionFactory creates instances in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitCommentExtension : EntityObject
    {
        public Guid VisitCommentExtensionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ConfidentialNote { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Shares the VisitUid column with the Guid property above, so the relation and that
        /// property always name the same visit.
        /// </summary>
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
    }

    public class VisitCommentExtensionFactory : ObjectFactory<VisitCommentExtension>
    {
        public VisitCommentExtensionFactory(ObjectContext context) : base(context) { }
    }
}
