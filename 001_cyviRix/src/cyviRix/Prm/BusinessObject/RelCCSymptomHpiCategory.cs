/*
 * Link entity whose only mapped column is NaturalLanguage text, plus a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelCCSymptomHpiCategory : EntityObject
    {
        public string NaturalLanguage { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class RelCCSymptomHpiCategoryFactory : ObjectFactory<RelCCSymptomHpiCategory>
    {
        public RelCCSymptomHpiCategoryFactory(ObjectContext context) : base(context) { }
    }
}
