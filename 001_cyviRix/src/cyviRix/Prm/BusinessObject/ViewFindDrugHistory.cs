/*
 * Entity object for a drug history row: class, names, dose form, route, strength, codes and
 * identifiers, mostly paired with a string Key constant spelling the property's name. It has no
 * factory, helpers or nullable twins, so integer columns such as ClassID, HICL, MNID and RMID
 * always read as int.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindDrugHistory : EntityObject
    {
        public string ClassDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Each Key constant equals its property's name, so renaming a property without its
        /// constant leaves the two out of step.
        /// </summary>
        public const string ClassDescriptionKey = "ClassDescription";
        public int ClassID { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string ClassIDKey = "ClassID";
        public string DescDisplay { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string DescDisplayKey = "DescDisplay";
        public string DoseForm { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string DoseFormKey = "DoseForm";
        public string DrugName { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string DrugNameKey = "DrugName";
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string ExternalIDKey = "ExternalID";
        public string FederalDEAClassCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string FederalDEAClassCodeKey = "FederalDEAClassCode";
        public string GenericDrugName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// The Key constants for GenericDrugNameID and GenericDrugName are both declared after this
        /// property, ID first.
        /// </summary>
        public int GenericDrugNameID { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string GenericDrugNameIDKey = "GenericDrugNameID";
        public const string GenericDrugNameKey = "GenericDrugName";
        public int HICL { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string HICLKey = "HICL";
        /// <summary>
        /// Inactive has no Key constant, like UserDefined below.
        /// </summary>
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int MEDID { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string MEDIDKey = "MEDID";
        public int MNID { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string MNIDKey = "MNID";
        public string NDC { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string NDCKey = "NDC";
        public string NameTypeCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string NameTypeCodeKey = "NameTypeCode";
        /// <summary>
        /// Unlike in ViewFindDispensable, RMID here has an RMIDKey but no RMIDNull twin.
        /// </summary>
        public int RMID { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string RMIDKey = "RMID";
        public string RXNORMCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string RXNORMCodeKey = "RXNORMCode";
        public string RXNORMQualifier { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string RXNORMQualifierKey = "RXNORMQualifier";
        public string Route { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string RouteKey = "Route";
        public string StatusCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string StatusCodeKey = "StatusCode";
        public string Strength { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string StrengthKey = "Strength";
        public string StrengthUnits { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string StrengthUnitsKey = "StrengthUnits";
        /// <summary>
        /// This is a short rather than an int or bool, and it has no Key constant.
        /// </summary>
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
    }
}
