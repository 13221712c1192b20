/*
 * Maps a category code list row with its Guid key, an external ID and a description. The factory
 * binds the type to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListCategoryCode : EntityObject
    {
        public string Description { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalId { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ListCategoryCodeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListCategoryCodeFactory : ObjectFactory<ListCategoryCode>
    {
        public ListCategoryCodeFactory(ObjectContext context) : base(context) { }
    }
}
