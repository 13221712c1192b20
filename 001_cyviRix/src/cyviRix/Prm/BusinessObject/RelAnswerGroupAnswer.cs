using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelAnswerGroupAnswer : EntityObject
    {
    }

    public class RelAnswerGroupAnswerFactory : ObjectFactory<RelAnswerGroupAnswer>
    {
        public RelAnswerGroupAnswerFactory(ObjectContext context) : base(context) { }
    }
}
