using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindDrugHistory : EntityObject
    {
        public string ClassDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ClassDescriptionKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public int ClassID { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ClassIDKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DescDisplay { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DescDisplayKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DoseForm { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DoseFormKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DrugName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DrugNameKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalIDKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FederalDEAClassCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FederalDEAClassCodeKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string GenericDrugName { get { return GetValue<string>(); } set { SetValue(value); } }
        public int GenericDrugNameID { get { return GetValue<int>(); } set { SetValue(value); } }
        public string GenericDrugNameIDKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string GenericDrugNameKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public int HICL { get { return GetValue<int>(); } set { SetValue(value); } }
        public string HICLKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int MEDID { get { return GetValue<int>(); } set { SetValue(value); } }
        public string MEDIDKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public int MNID { get { return GetValue<int>(); } set { SetValue(value); } }
        public string MNIDKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NDC { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NDCKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NameTypeCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NameTypeCodeKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public int RMID { get { return GetValue<int>(); } set { SetValue(value); } }
        public string RMIDKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RXNORMCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RXNORMCodeKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RXNORMQualifier { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RXNORMQualifierKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Route { get { return GetValue<string>(); } set { SetValue(value); } }
        public string RouteKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StatusCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StatusCodeKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Strength { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StrengthKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StrengthUnits { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StrengthUnitsKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
    }
}
