/*
 * Maps a refusal row, its key and Name, through the EntityObject base, and supplies a factory that
 * creates and finds such rows within a given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListImmzRefusal : EntityObject
    {
        public Guid ListImmzRefusalUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListImmzRefusalFactory : ObjectFactory<ListImmzRefusal>
    {
        public ListImmzRefusalFactory(ObjectContext context) : base(context) { }
    }
}
