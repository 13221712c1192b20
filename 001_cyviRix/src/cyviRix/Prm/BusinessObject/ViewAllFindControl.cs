/*
 * Entity object carrying only a Uid, with a factory whose constructor just hands its ObjectContext
 * to the ObjectFactory base.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewAllFindControl : EntityObject
    {
        public Guid Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ViewAllFindControlFactory : ObjectFactory<ViewAllFindControl>
    {
        public ViewAllFindControlFactory(ObjectContext context) : base(context) { }
    }
}
