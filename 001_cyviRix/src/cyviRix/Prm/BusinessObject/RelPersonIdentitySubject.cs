/*
 * Concrete type over RelPersonIdentitySubjectBase that adds nothing, with a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPersonIdentitySubject : RelPersonIdentitySubjectBase
    {
    }

    public class RelPersonIdentitySubjectFactory : ObjectFactory<RelPersonIdentitySubject>
    {
        public RelPersonIdentitySubjectFactory(ObjectContext context) : base(context) { }
    }
}
