using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class ViewFindRoutedDrugBase : EntityObject
    {
        public string ClassDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ClassDescriptionKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public int ClassID { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ClassIDKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DescDisplay { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DescDisplayKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DrugName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DrugNameKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public int HICL { get { return GetValue<int>(); } set { SetValue(value); } }
        public string HICLKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public int MNID { get { return GetValue<int>(); } set { SetValue(value); } }
        public string MNIDKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NameTypeCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NameTypeCodeKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public int RMID { get { return GetValue<int>(); } set { SetValue(value); } }
        public string RMIDKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Route { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RouteKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StatusCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StatusCodeKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
    }
}
