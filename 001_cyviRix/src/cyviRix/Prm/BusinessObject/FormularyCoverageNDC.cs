using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class FormularyCoverageNDC : EntityObject
    {
    }

    public class FormularyCoverageNDCFactory : ObjectFactory<FormularyCoverageNDC>
    {
        public FormularyCoverageNDCFactory(ObjectContext context) : base(context) { }
    }
}
