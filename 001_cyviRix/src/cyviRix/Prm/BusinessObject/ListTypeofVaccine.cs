/*
 * Describes a vaccine type with a name, an inactive flag, a link to a CVX code and its procedure
 * links, plus a factory that builds types in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListTypeofVaccine : EntityObject
    {
        /// <summary>
        /// The CVX code is looked up by the name "CVXCodeUid", which is the Guid property just
        /// below, so the two names must stay the same.
        /// </summary>
        public ListCVXCode CVXCode { get { return GetRelatedObject<ListCVXCode>("CVXCodeUid"); } set { SetRelatedObject("CVXCodeUid", value); } }
        public Guid CVXCodeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Read-only list of RelProcedureTypeofVaccine rows whose TypeofVaccineUid matches this
        /// type.
        /// </summary>
        public IEntityObjectList<RelProcedureTypeofVaccine> RelProcedureTypeofVaccineTypeofVaccine { get { return GetRelatedObjects<RelProcedureTypeofVaccine>("TypeofVaccineUid"); } }
        public Guid TypeofVaccineUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListTypeofVaccineFactory : ObjectFactory<ListTypeofVaccine>
    {
        public ListTypeofVaccineFactory(ObjectContext context) : base(context) { }
    }
}
