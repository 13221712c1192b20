/*
 * Entity object for a drug name row: its class, generic name, identifiers and status codes, with
 * string Key constants spelling most property names. Compared with ViewFindDrugHistory it adds
 * ClassUid and DrugNameUid and lacks the dose form, route, strength, NDC and RXNORM fields.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindDrugName : EntityObject
    {
        public string ClassDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Each Key constant equals its property's name, so a rename must change both.
        /// </summary>
        public const string ClassDescriptionKey = "ClassDescription";
        public int ClassID { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string ClassIDKey = "ClassID";
        public Guid ClassUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public const string ClassUidKey = "ClassUid";
        public string DescDisplay { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string DescDisplayKey = "DescDisplay";
        /// <summary>
        /// DrugNameUid, Inactive and UserDefined have no Key constant.
        /// </summary>
        public Guid DrugNameUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string ExternalIDKey = "ExternalID";
        public string GenericDrugName { get { return GetValue<string>(); } set { SetValue(value); } }
        public int GenericDrugNameID { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string GenericDrugNameIDKey = "GenericDrugNameID";
        public const string GenericDrugNameKey = "GenericDrugName";
        public int HICL { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string HICLKey = "HICL";
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// There are no nullable twins here, so HICL, MNID and ClassID read only as int.
        /// </summary>
        public int MNID { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string MNIDKey = "MNID";
        public string NameTypeCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string NameTypeCodeKey = "NameTypeCode";
        public string StatusCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string StatusCodeKey = "StatusCode";
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
    }
}
