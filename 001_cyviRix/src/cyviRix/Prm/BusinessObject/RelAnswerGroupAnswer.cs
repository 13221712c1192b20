/*
 * Link entity that exposes one ListAnswer through the AnswerUid column, so setting Answer sets the
 * relation on that column. RelAnswerGroupAnswerFactory creates these objects within an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelAnswerGroupAnswer : EntityObject
    {
        public ListAnswer Answer { get { return GetRelatedObject<ListAnswer>("AnswerUid"); } set { SetRelatedObject("AnswerUid", value); } }
    }

    public class RelAnswerGroupAnswerFactory : ObjectFactory<RelAnswerGroupAnswer>
    {
        public RelAnswerGroupAnswerFactory(ObjectContext context) : base(context) { }
    }
}
