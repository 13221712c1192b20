/*
 * Defines the columns of a routed-drug search row. The base is abstract, so rows are made through
 * a subclass such as ViewFindRoutedDrug. Values go through the EntityObject store. Most properties
 * have a public const string that spells the property's name.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class ViewFindRoutedDrugBase : EntityObject
    {
        public string ClassDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Each Key constant holds exactly its property's name. Code that names a column through
        /// the constant breaks quietly if the property is renamed and the constant is not, so
        /// rename both together.
        /// </summary>
        public const string ClassDescriptionKey = "ClassDescription";
        public int ClassID { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string ClassIDKey = "ClassID";
        public string DescDisplay { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string DescDisplayKey = "DescDisplay";
        public string DrugName { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string DrugNameKey = "DrugName";
        /// <summary>
        /// HICL, MNID and RMID are int identifiers. Unlike the nullable medid in ViewFindNDC, they
        /// cannot read as null.
        /// </summary>
        public int HICL { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string HICLKey = "HICL";
        public int MNID { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string MNIDKey = "MNID";
        public string NameTypeCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string NameTypeCodeKey = "NameTypeCode";
        public int RMID { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string RMIDKey = "RMID";
        public string Route { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string RouteKey = "Route";
        public string StatusCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public const string StatusCodeKey = "StatusCode";
        /// <summary>
        /// UserDefined is a short, not an int or bool. Callers must compare it against numeric
        /// values.
        /// </summary>
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
    }
}
