/*
 * Maps a control type list row with its Guid key and name. The factory binds the type to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListControlType : EntityObject
    {
        public Guid ControlTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListControlTypeFactory : ObjectFactory<ListControlType>
    {
        public ListControlTypeFactory(ObjectContext context) : base(context) { }
    }
}
