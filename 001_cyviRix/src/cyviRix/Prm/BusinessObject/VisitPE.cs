/*
 * VisitPE adds nothing to VisitPEBase, and VisitPEFactory binds the ObjectFactory base to an
 * ObjectContext for it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitPE : VisitPEBase
    {
    }

    public class VisitPEFactory : ObjectFactory<VisitPE>
    {
        public VisitPEFactory(ObjectContext context) : base(context) { }
    }
}
