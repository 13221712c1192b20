/*
 * Maps an account type list row with its Guid key, name and ANSI code, each read and written
 * through the EntityObject helpers. The factory binds the type to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListAccountType : EntityObject
    {
        public Guid ListAccountTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ANSICode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListAccountTypeFactory : ObjectFactory<ListAccountType>
    {
        public ListAccountTypeFactory(ObjectContext context) : base(context) { }
    }
}
