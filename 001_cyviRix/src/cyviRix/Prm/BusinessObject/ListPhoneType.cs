/*
 * Gives the abstract ListPhoneTypeBase a concrete class, so ListPhoneTypeFactory can create and
 * find phone type rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListPhoneType : ListPhoneTypeBase { }

    public class ListPhoneTypeFactory : ObjectFactory<ListPhoneType>
    {
        public ListPhoneTypeFactory(ObjectContext context) : base(context) { }
    }
}
