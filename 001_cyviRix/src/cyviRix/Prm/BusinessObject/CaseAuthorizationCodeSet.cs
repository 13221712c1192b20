/*
 * Names a set of case authorization codes by its key and Name, with a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class CaseAuthorizationCodeSet : EntityObject
    {
        public Guid CaseAuthorizationCodeSetUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class CaseAuthorizationCodeSetFactory : ObjectFactory<CaseAuthorizationCodeSet>
    {
        public CaseAuthorizationCodeSetFactory(ObjectContext context) : base(context) { }
    }
}
