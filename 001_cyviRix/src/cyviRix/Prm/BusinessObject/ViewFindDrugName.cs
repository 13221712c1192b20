using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindDrugName : EntityObject
    {
        public string ClassDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ClassDescriptionKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public int ClassID { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ClassIDKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ClassUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ClassUidKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DescDisplay { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DescDisplayKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid DrugNameUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalIDKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string GenericDrugName { get { return GetValue<string>(); } set { SetValue(value); } }
        public int GenericDrugNameID { get { return GetValue<int>(); } set { SetValue(value); } }
        public string GenericDrugNameIDKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string GenericDrugNameKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public int HICL { get { return GetValue<int>(); } set { SetValue(value); } }
        public string HICLKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int MNID { get { return GetValue<int>(); } set { SetValue(value); } }
        public string MNIDKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NameTypeCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NameTypeCodeKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StatusCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StatusCodeKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
    }
}
