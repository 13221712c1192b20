/*
 * Maps one row that links a person to an insurance plan, with the member and group IDs, a plan
 * name and three copay amounts. Each property reads or writes its own column through GetValue and
 * SetValue. The Person and InsurancePlan objects are looked up by the key column named in their
 * string. PersonInsurancePlanFactory is bound to one ObjectContext and yields these rows from it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PersonInsurancePlan : EntityObject
    {
        public Guid PersonInsurancePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string AuthorizeAssignment { get { return GetValue<string>(); } set { SetValue(value); } }
        public decimal CopayOther { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public decimal CopayPrimary { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public decimal CopaySpecialist { get { return GetValue<decimal>(); } set { SetValue(value); } }
        /// <summary>
        /// Found through the InsurancePlanUid column. InsurancePlanName below is a separate stored
        /// value and is not taken from the related plan here.
        /// </summary>
        public InsurancePlan InsurancePlan { get { return GetRelatedObject<InsurancePlan>("InsurancePlanUid"); } set { SetRelatedObject("InsurancePlanUid", value); } }
        public string InsurancePlanName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Person Person { get { return GetRelatedObject<Person>("PersonUid"); } set { SetRelatedObject("PersonUid", value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string PlanGroupID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PlanMemberID { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class PersonInsurancePlanFactory : ObjectFactory<PersonInsurancePlan>
    {
        public PersonInsurancePlanFactory(ObjectContext context) : base(context) { }
    }
}
