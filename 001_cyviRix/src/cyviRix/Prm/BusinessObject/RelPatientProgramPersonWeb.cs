/*
 * Concrete type over RelPatientProgramPersonWebBase that adds nothing, with a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPatientProgramPersonWeb : RelPatientProgramPersonWebBase
    {
    }

    public class RelPatientProgramPersonWebFactory : ObjectFactory<RelPatientProgramPersonWeb>
    {
        public RelPatientProgramPersonWebFactory(ObjectContext context) : base(context) { }
    }
}
