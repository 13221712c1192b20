using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class FormularyCoverageNDC : EntityObject
    {
        public string CoverageListType { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class FormularyCoverageNDCFactory : ObjectFactory<FormularyCoverageNDC>
    {
        public FormularyCoverageNDCFactory(ObjectContext context) : base(context) { }
    }
}
