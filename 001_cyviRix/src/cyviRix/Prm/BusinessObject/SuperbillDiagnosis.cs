using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class SuperbillDiagnosis : EntityObject
    {
        public string Diagnosis { get { return GetValue<string>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string FullDescription { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
