/*
 * Maps an answer list row with its Guid key and name through the EntityObject value helpers. The
 * factory binds the type to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListAnswer : EntityObject
    {
        public Guid AnswerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListAnswerFactory : ObjectFactory<ListAnswer>
    {
        public ListAnswerFactory(ObjectContext context) : base(context) { }
    }
}
