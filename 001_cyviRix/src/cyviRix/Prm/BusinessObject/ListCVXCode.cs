/*
 * Maps a CVX code list row with its Guid key, its name and a short description. The factory binds
 * the type to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListCVXCode : EntityObject
    {
        public Guid CVXCodeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string CVXShortDesc { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListCVXCodeFactory : ObjectFactory<ListCVXCode>
    {
        public ListCVXCodeFactory(ObjectContext context) : base(context) { }
    }
}
