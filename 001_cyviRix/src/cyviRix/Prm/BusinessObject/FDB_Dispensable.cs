/*
 * Holds one dispensable drug row through the entity base class, plus a factory bound to an object
 * context.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class FDB_Dispensable : EntityObject
    {
        public int? genericmedid { get { return GetValue<int?>(); } set { SetValue(value); } }
        /// <summary>
        /// obsoletedate is kept as a string, not a DateTime, so any date parsing falls to callers.
        /// </summary>
        public string obsoletedate { get { return GetValue<string>(); } set { SetValue(value); } }
        public string statuscode { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class FDB_DispensableFactory : ObjectFactory<FDB_Dispensable>
    {
        public FDB_DispensableFactory(ObjectContext context) : base(context) { }
    }
}
