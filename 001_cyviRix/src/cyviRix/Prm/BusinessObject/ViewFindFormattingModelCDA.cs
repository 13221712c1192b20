using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindFormattingModelCDA : EntityObject
    {
        public bool IsCDASection { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PKUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool QualifiesAsClinicalSummary { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string RootObjectType { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
