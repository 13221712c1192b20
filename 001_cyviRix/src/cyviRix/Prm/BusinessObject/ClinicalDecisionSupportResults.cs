using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ClinicalDecisionSupportResults : EntityObject
    {
    }

    public class ClinicalDecisionSupportResultsFactory : ObjectFactory<ClinicalDecisionSupportResults>
    {
        public ClinicalDecisionSupportResultsFactory(ObjectContext context) : base(context) { }
    }
}
